using System;
using System.Windows.Forms;
using Xunit;

namespace EasyTime.Tests
{
    public class TagsTests
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so every test gets its own database file.
        /// </summary>
        readonly string connectionString = TestDatabase.Create();
        readonly TagsController controller;
        readonly DataGridView grid;

        /// <summary>
        /// Three entries, the newest first, in a grid bound to the journal entries report.
        /// </summary>
        public TagsTests()
        {
            controller = new TagsController(connectionString);
            for (int i = 0; i < 3; i++)
            {
                // Entry i starts at 9+i o'clock and lasts 60 seconds; newest first puts entry 2 in
                // row 0 and entry 0 in row 2.
                TestDatabase.AddEntry(connectionString, "/usr/bin/xterm", "entry " + i, DateTime.Today.AddHours(9 + i), 60);
            }
            grid = TestDatabase.EntriesGrid(connectionString);
        }

        /// <summary>
        /// Clears the selection first so only the given rows are passed on.
        /// </summary>
        DataGridViewSelectedRowCollection Select(params int[] rows)
        {
            grid.ClearSelection();
            foreach (int row in rows)
            {
                grid.Rows[row].Selected = true;
            }
            return grid.SelectedRows;
        }

        /// <summary>
        /// Null when the entry has no tag, since the join then yields no row.
        /// </summary>
        object TagInDatabase(string caption)
        {
            return TestDatabase.Scalar(connectionString,
                "select t.label from JournalEntries j join JournalEntries_Tags jt on j.id = jt.journal_entry_id join Tags t on jt.tag_id = t.id where j.window_caption = @caption", "@caption", caption);
        }

        [Fact]
        public void ANewTagIsCreatedOnceAndAnotherTagReplacesIt()
        {
            Tag work = new Tag(int.MinValue, "work");
            controller.AssignTagToRows(work, Select(0, 1));
            controller.AssignTagToRows(work, Select(2));

            // Two calls with the same Tag must leave a single Tags row.
            Assert.Equal(1L, TestDatabase.Scalar(connectionString, "select count(*) from Tags"));
            Assert.Equal("work", grid.Rows[1].Cells["tag"].Value);
            Assert.Equal("work", TagInDatabase("entry 0"));

            controller.AssignTagToRows(new Tag(int.MinValue, "home"), Select(0));

            Assert.Equal("home", grid.Rows[0].Cells["tag"].Value);
            Assert.Equal("home", TagInDatabase("entry 2"));
            // One link per entry: replacing the tag of entry 2 must not add a second link.
            Assert.Equal(3L, TestDatabase.Scalar(connectionString, "select count(*) from JournalEntries_Tags"));
        }

        [Fact]
        public void ClearingAndDeletingRemoveTheTag()
        {
            Tag work = new Tag(int.MinValue, "work");
            controller.AssignTagToRows(work, Select(0, 1, 2));

            controller.ClearTagForRows(Select(0));
            // The grid is bound to a table, so a cleared cell holds DBNull rather than null.
            Assert.Equal(DBNull.Value, grid.Rows[0].Cells["tag"].Value);
            Assert.Null(TagInDatabase("entry 2"));
            Assert.Equal("work", TagInDatabase("entry 1"));

            controller.DeleteTag(work.Id);
            Assert.Empty(controller.GetTagsForUser(Environment.UserName));
            // Deleting the tag also removes the links left on entries 0 and 1.
            Assert.Equal(0L, TestDatabase.Scalar(connectionString, "select count(*) from JournalEntries_Tags"));
        }
    }
}
