using System;
using System.Collections.Generic;
using System.Windows.Forms;
using EasyTime.DAL;
using System.Data;

namespace EasyTime
{
    /// <summary>
    /// Class that controls any activities to do with the Tags system
    /// </summary>
    class TagsController
    {
        string connectionString;
        Database db;

        /// <summary>
        /// Constructor for the TagsController.
        /// </summary>
        /// <param name="connectionString">Connection string to connect to the application database.</param>
        public TagsController(string connectionString)
        {
            //Check the connection string is not null
            if (connectionString == null)
            {
                // Both argument checks are wrapped in TypeInitializationException, so callers must
                // catch that type and read InnerException to tell the two cases apart.
                throw new TypeInitializationException("TagsController", new ArgumentNullException("connectionString"));
            }
            //Check the connection string is not length 0
            if( connectionString.Length == 0 )
            {
                throw new TypeInitializationException("TagsController", new ArgumentException("Parameter [connectionString] cannot be empty."));
            }
            this.connectionString = connectionString;
            db = new Database(connectionString);
        }

        /// <summary>
        /// Places the specified tag against the specified rows.
        /// </summary>
        /// <param name="tag">Tag (containing an Id and Label) to assign from.</param>
        /// <param name="rows">Data rows to assign the tag to.</param>
        public void AssignTagToRows(Tag tag, DataGridViewSelectedRowCollection rows)
        {
            // int.MinValue marks a tag that has not been saved yet. It is created for the current
            // Windows user and its Id is written back into the passed tag, so a repeat call will
            // not create it again.
            if( int.MinValue == tag.Id )
            {
                tag.Id = db.CreateTagForUser(tag.Label, Environment.UserName);
            }
            //Apply the tag to the journal entry
            DataRowView rowView;
            // Each row is written to the database before the next one. If a row fails, the rows
            // already processed stay tagged.
            foreach (DataGridViewRow item in rows)
            {
                rowView = (DataRowView)item.DataBoundItem;
                // Column 0 must hold the journal entry id as text that parses as an int. Otherwise
                // int.Parse throws a FormatException partway through the selection.
                db.AssignTagToJournalEntry(tag.Id, int.Parse(rowView[0].ToString()));
                // Column 5 of the bound view holds the tag label. It is updated in memory so the
                // grid shows the change without reloading.
                rowView[5] = tag.Label;
            }
        }

        /// <summary>
        /// Clears any tags assigned to the journal entry.
        /// </summary>
        /// <param name="rows">Rows selected in the datagridview control.</param>
        public void ClearTagForRows(DataGridViewSelectedRowCollection rows)
        {
            //Clear the tag from the journal entry for the current user (itself is a no-op if tag is empty)
            DataRowView rowView;
            foreach (DataGridViewRow item in rows)
            {
                rowView = (DataRowView)item.DataBoundItem;
                //Get the Tag for the specified row and if it's empty, there is no need to clear it
                if (rowView[5] != null && rowView[5].ToString().Length > 0)
                {
                    db.ClearTagOnJournalEntry(int.Parse(rowView[0].ToString()));
                    // Setting the column to null stores DBNull in the bound row, which the length
                    // check above then treats as untagged.
                    rowView[5] = null;
                }
            }
        }

        /// <summary>
        /// Gets a collection of tags for the specified user
        /// </summary>
        /// <param name="userName">Windows account name to get tags for.</param>
        /// <returns>Collection of Tags</returns>
        public List<Tag> GetTagsForUser(string userName)
        {
            //Return the list of tags for the specified user from the data layer
            return db.GetTagsForUser(userName);
        }

        /// <summary>
        /// Deletes the Tag from the data file.
        /// </summary>
        /// <param name="tagId">Id of the tag to delete</param>
        public void DeleteTag(int tagId)
        {
            //Delete the specified tag from the data layer
            this.db.DeleteTag(tagId);
        }

        /// <summary>
        /// Save a tag for a given user
        /// </summary>
        /// <param name="tagLabel">Label of the tag to save</param>
        /// <param name="userName">Windows account name to save tags for.</param>
        /// <returns>Id of the new tag.</returns>
        public int SaveTagForUser(string tagLabel, string userName)
        {
            //Add the tag to the database layer for the specified user
            return db.CreateTagForUser(tagLabel, userName);
        }

        /// <summary>
        /// Checks to see if a tag with the specified label exists
        /// </summary>
        /// <param name="tagLabel">Tag label to search for in the collection</param>
        /// <param name="tags">Reference to a list of tags for a specified user</param>
        /// <returns>Whether or not the label exists in the list</returns>
        public bool TagExists(string tagLabel, List<Tag> tags)
        {
            bool found = false;
            // The comparison is ordinal and culture-sensitive, and it is case-sensitive, so "Work"
            // and "work" count as different labels. A null tags list throws.
            foreach (Tag item in tags)
            {
                //If there is a match by the tag name
                if (string.Compare(tagLabel, item.Label) == 0)
                {
                    //Set the local variable indicating we found one
                    found = true;
                    //break out of the loop
                    break;
                }
            }
            //Return the result of the search
            return found;
        }
    }
}
