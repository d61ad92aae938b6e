/*
 * Reads and writes a time tracker's activity log in a SQLite database. The log holds journal
 * entries (an image name and window caption, each with a start and end), periods of activity, and
 * per-user tags linked to entries through a link table. Each method opens its own connection from
 * the stored connection string and disposes it before returning, so calls share no connection or
 * transaction. Dates are stored and compared as DateTime ticks, and durations are tick differences
 * turned into seconds with Utils helpers. The read methods filter by user and by a date_started
 * range and return the first DataTable, or null. The write methods find the current period and
 * entry as the row with the highest id in each table, for any user: StartPeriod and SaveEntry
 * insert rows, and IncrementTimeEllapsed and EndCurrentPeriod then stamp end times onto the newest
 * ones.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Data.Common;

namespace EasyTime.DAL
{
    /// <summary>
    /// Results provider class.
    /// Named Database for historical reasons; not really related to MS SQL Server.
    /// </summary>
    internal class Database
    {
        /// <summary>
        /// Kept for the object's lifetime; each method builds its own SQLiteConnection from it and
        /// disposes it.
        /// </summary>
        private string connectionString;

        /// <summary>
        /// Null or empty connection strings are rejected, with the ArgumentNullException or
        /// ArgumentException wrapped in a TypeInitializationException, so callers must catch that
        /// outer type.
        /// </summary>
        public Database(string connectionString)
        {
            if (connectionString == null)
            {
                throw new TypeInitializationException("EasyTime.DAL.Database", new ArgumentNullException("connectionString"));
            }

            if (connectionString.Length == 0)
            {
                throw new TypeInitializationException("EasyTime.DAL.Database", new ArgumentException("Parameter [connectionString] cannot be empty."));
            }

            this.connectionString = connectionString;
        }

        /// <summary>
        /// Gets all distinct application names.
        /// </summary>
        /// <param name="userName">The name of the user.</param>
        /// <returns>DataTable with image names.</returns>
        public DataTable GetApplicationNames(string userName)
        {
            // Null and empty names are both rejected, so the user filter is never bound to null or
            // an empty string.
            if (userName == null)
            {
                throw new ArgumentNullException("userName");
            }

            if (userName.Length == 0)
            {
                throw new ArgumentException("Parameter [userName] cannot be empty.");
            }

            // The connection and command exist only for this call; disposing the connection closes
            // it even when a query throws.
            using (SQLiteConnection connection = new SQLiteConnection(connectionString))
            using (SQLiteCommand cmd = new SQLiteCommand())
            {
                // Lists each image name once for the user across all dates, with no date range
                // applied.
                const string SQLSelectApps = " select distinct (image_name)" +
                                             "                                from journalentries " +
                                             "" +
                                             "                                where " +
                                             "                                " +
                                             "                                [user] = @userName";
                cmd.CommandText = SQLSelectApps;
                cmd.CommandType = CommandType.Text;
                cmd.Connection = connection;
                connection.Open();
                // The parameter can be added after Open because it is only bound when the adapter
                // runs the command.
                cmd.Parameters.AddWithValue("@userName", userName);
                DataSet ds = new DataSet();
                SQLiteDataAdapter da = new SQLiteDataAdapter(cmd);
                // Fill runs the query on the connection that is already open and leaves it open;
                // the using block closes it.
                da.Fill(ds);

                if (ds.Tables.Count > 0)
                {
                    return ds.Tables[0];
                }
            }

            // Reached only when the DataSet received no table.
            return null;
        }

        /// <summary>
        /// Gets journal entries for a given period.
        /// </summary>
        /// <param name="dateFrom">The date from.</param>
        /// <param name="dateTo">The date to.</param>
        /// <param name="minimumDuration">Minimum duration for a record to be taken in account (optional).</param>
        /// <param name="minDurationIsPercent">if set to <c>true</c> [min duration is percent].</param>
        /// <param name="userName">The name of the user.</param>
        /// <param name="totalTimeInSeconds">The total time spent.</param>
        /// <returns>DataTable with the entries.</returns>
        public DataTable GetEntriesForPeriod(DateTime dateFrom, DateTime dateTo, int minimumDuration, bool minDurationIsPercent, string userName, out int totalTimeInSeconds)
        {
            if (userName == null)
            {
                throw new ArgumentNullException("userName");
            }

            if (userName.Length == 0)
            {
                throw new ArgumentException("Parameter [userName] cannot be empty.");
            }

            // One connection and one command serve both the total query and the detail query, and
            // they must run in that order because the percent threshold is computed from the
            // total.
            using (SQLiteConnection connection = new SQLiteConnection(connectionString))
            using (SQLiteCommand cmd = new SQLiteCommand())
            {
                // calculate total time spent
                const string SQLCalculateTotalTime = " select sum(date_ended - date_started)" +
                                                     "                                from journalentries " +
                                                     "" +
                                                     "                                where " +
                                                     " (date_started between @dateFrom and @dateTo) " +
                                                     "                                and [user] = @userName";
                cmd.CommandText = SQLCalculateTotalTime;
                cmd.CommandType = CommandType.Text;
                cmd.Connection = connection;
                connection.Open();
                // Dates are bound as ticks to match the ticks that SaveEntry and StartPeriod store
                // in date_started.
                cmd.Parameters.AddWithValue("@dateFrom", dateFrom.Ticks);
                cmd.Parameters.AddWithValue("@dateTo", dateTo.Ticks);
                cmd.Parameters.AddWithValue("@userName", userName);
                // Set before the query so the out value is 0 whenever no row matches and the
                // method returns null.
                totalTimeInSeconds = 0;

                // SUM over no rows yields NULL, which arrives as DBNull.Value; in that case the
                // detail query is skipped and null is returned.
                object result = cmd.ExecuteScalar();

                if (result != System.DBNull.Value)
                {
                    // convert duration into seconds
                    long timeInTicks = Convert.ToInt64(result);
                    TimeSpan totalDuration = new TimeSpan(timeInTicks);
                    // Utils.TimeSpanToSeconds turns the summed ticks into the int seconds used for
                    // the out value and for the percent threshold.
                    totalTimeInSeconds = Utils.TimeSpanToSeconds(totalDuration);

                    // query the results
                    const string SQLSelectResults = "SELECT j.id, j.image_name, j.window_caption, j.date_started, (j.date_ended - j.date_started) / (10000 * 1000) AS duration, t.Label as tag" +
                                                    "                                FROM JournalEntries j " +
                                                    "                                    LEFT OUTER JOIN JournalEntries_Tags jt ON j.id = jt.journal_entry_id " +
                                                    "                                    LEFT OUTER JOIN Tags t ON jt.tag_id = t.id " +
                                                    "                                WHERE " +
                                                    "                                    (date_started between @dateFrom and @dateTo)" +
                                                    "                                    and (date_ended - date_started >= @minimumDuration)" +
                                                    "                                    and j.[user] = @userName" +
                                                    "                                order by date_started desc";

                    cmd.CommandText = SQLSelectResults;
                    // The command is reused, so the parameters bound for the total are cleared and
                    // all four are bound again for the new text.
                    cmd.Parameters.Clear();
                    if (minDurationIsPercent)
                    {
                        // In percent mode the threshold is a share of the period total. For
                        // example, a total of 3600 s with minimumDuration 5 gives 3600 * 5 / 100 =
                        // 180 s, and integer division rounds down.
                        int minDurationInSeconds = totalTimeInSeconds * minimumDuration / 100;
                        cmd.Parameters.AddWithValue("@minimumDuration", Utils.SecondsToTicks(minDurationInSeconds));
                    }
                    else
                    {
                        // Otherwise minimumDuration is taken as seconds; with 0, only entries
                        // whose date_ended precedes date_started are filtered out.
                        cmd.Parameters.AddWithValue("@minimumDuration", Utils.SecondsToTicks(minimumDuration));
                    }

                    cmd.Parameters.AddWithValue("@dateFrom", dateFrom.Ticks);
                    cmd.Parameters.AddWithValue("@dateTo", dateTo.Ticks);
                    cmd.Parameters.AddWithValue("@userName", userName);

                    DataSet ds = new DataSet();
                    SQLiteDataAdapter sda = new SQLiteDataAdapter(cmd);
                    sda.Fill(ds);



                    if (ds.Tables.Count > 0)
                    {
                        return ds.Tables[0];
                    }
                }
            }

            // Null when the user has no entries in the range, with totalTimeInSeconds left at 0,
            // or when the DataSet received no table.
            return null;
        }

        /// <summary>
        /// Gets total duration ordered by application name.
        /// </summary>
        /// <param name="dateFrom">The date from.</param>
        /// <param name="dateTo">The date to.</param>
        /// <param name="minimumDuration">The minimum duration.</param>
        /// <param name="minDurationIsPercent">if set to <c>true</c> [min duration is percent].</param>
        /// <param name="userName">The name of the user.</param>
        /// <param name="totalTimeInSeconds">The total time spent.</param>
        /// <returns>DataTable with the records.</returns>
        public DataTable GetTotalsForPeriod(DateTime dateFrom, DateTime dateTo, int minimumDuration, bool minDurationIsPercent, string userName, out int totalTimeInSeconds)
        {
            // Same argument rules as the other read methods; the out parameter is not yet assigned
            // when these throw.
            if (userName == null)
            {
                throw new ArgumentNullException("userName");
            }

            if (userName.Length == 0)
            {
                throw new ArgumentException("Parameter [userName] cannot be empty.");
            }

            // Here too the total is computed first, because in percent mode the grouped query's
            // threshold is derived from it.
            using (SQLiteConnection connection = new SQLiteConnection(connectionString))
            using (SQLiteCommand cmd = new SQLiteCommand())
            {
                // calculate total time spent for the period
                const string SQLCalculateTotalTime = " select sum(date_ended - date_started)" +
                                                     "                                from journalentries " +
                                                     "                                where " +
                                                     "                                (date_started between @dateFrom and @dateTo) " +
                                                     "                                and (date_ended - date_started >= @minimumDuration)" +
                                                     "                                and length(image_name) > 0" +
                                                     "                                and [user] = @userName";
                cmd.CommandText = SQLCalculateTotalTime;
                cmd.CommandType = CommandType.Text;
                cmd.Connection = connection;
                connection.Open();
                // In percent mode this total is the base of the percentage, so no entry is left out
                // of it; otherwise minimumDuration is in seconds.
                cmd.Parameters.AddWithValue("@minimumDuration", Utils.SecondsToTicks(minDurationIsPercent ? 0 : minimumDuration));
                cmd.Parameters.AddWithValue("@dateFrom", dateFrom.Ticks);
                cmd.Parameters.AddWithValue("@dateTo", dateTo.Ticks);
                cmd.Parameters.AddWithValue("@userName", userName);
                totalTimeInSeconds = 0;

                object result = cmd.ExecuteScalar();

                // No matching rows gives DBNull.Value, so the method returns null with the out
                // total left at 0.
                if (result != System.DBNull.Value)
                {
                    // convert duration into seconds
                    long timeInTicks = Convert.ToInt64(result);
                    TimeSpan totalDuration = new TimeSpan(timeInTicks);
                    totalTimeInSeconds = Utils.TimeSpanToSeconds(totalDuration);

                    // query the results
                    const string SQLSelectResults = " select image_name, sum(date_ended - date_started) [total_time] , date_started, date_ended" +
                                                    "                                from journalentries " +
                                                    "                                where " +
                                                    "                                (date_started between @dateFrom and @dateTo) " +
                                                    "                                and (date_ended - date_started >= @minimumDuration)" +
                                                    "                                and [user] = @userName   " +
                                                    "                                and length(image_name) > 0" +
                                                    "                                group by image_name" +
                                                    "                                order by image_name asc";
                    cmd.CommandText = SQLSelectResults;
                    // Cleared because in percent mode the threshold for this query differs from
                    // the 0 bound for the total.
                    cmd.Parameters.Clear();
                    if (minDurationIsPercent)
                    {
                        // The percent threshold is taken from the total of all entries.
                        int minDurationInSeconds = totalTimeInSeconds * minimumDuration / 100;
                        // For example, a total of 7200 s with minimumDuration 10 gives 720 s. The
                        // threshold is checked per entry, so an application keeps only its entries
                        // of at least 12 minutes each, not those whose summed time reaches 12
                        // minutes.
                        cmd.Parameters.AddWithValue("@minimumDuration", Utils.SecondsToTicks(minDurationInSeconds));
                    }
                    else
                    {
                        // In seconds mode the threshold bound for the total is bound again, so the
                        // grouped rows come from the same entries that make up totalTimeInSeconds.
                        cmd.Parameters.AddWithValue("@minimumDuration", Utils.SecondsToTicks(minimumDuration));
                    }

                    cmd.Parameters.AddWithValue("@dateFrom", dateFrom.Ticks);
                    cmd.Parameters.AddWithValue("@dateTo", dateTo.Ticks);
                    cmd.Parameters.AddWithValue("@userName", userName);

                    DataSet ds = new DataSet();
                    SQLiteDataAdapter sda = new SQLiteDataAdapter(cmd);
                    sda.Fill(ds);

                    if (ds.Tables.Count > 0)
                    {
                        return ds.Tables[0];
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Gets the active periods for a given time span.
        /// </summary>
        /// <param name="dateFrom">The date from.</param>
        /// <param name="dateTo">The date to.</param>
        /// <param name="userName">The name of the user.</param>
        /// <returns>DataTable with the periods.</returns>
        public DataTable GetActivePeriods(DateTime dateFrom, DateTime dateTo, string userName)
        {
            if (userName == null)
            {
                throw new ArgumentNullException("userName");
            }

            if (userName.Length == 0)
            {
                throw new ArgumentException("Parameter [userName] cannot be empty.");
            }

            using (SQLiteConnection connection = new SQLiteConnection(connectionString))
            using (SQLiteCommand cmd = new SQLiteCommand())
            {
                // Returns raw period rows with start and end in ticks. A period is included only
                // by its start, so one that began before dateFrom and ran into the range is left
                // out.
                const string SQLSelectResults = " select id, date_started, date_ended" +
                                                "                                from periods " +
                                                "                                where " +
                                                "                                (date_started between @dateFrom and @dateTo) " +
                                                "                                and [user] = @userName";

                cmd.CommandText = SQLSelectResults;
                cmd.CommandType = CommandType.Text;
                cmd.Connection = connection;
                connection.Open();
                cmd.Parameters.AddWithValue("@dateFrom", dateFrom.Ticks);
                cmd.Parameters.AddWithValue("@dateTo", dateTo.Ticks);
                cmd.Parameters.AddWithValue("@userName", userName);

                DataSet ds = new DataSet();
                SQLiteDataAdapter sda = new SQLiteDataAdapter(cmd);
                sda.Fill(ds);

                if (ds.Tables.Count > 0)
                {
                    return ds.Tables[0];
                }
            }

            // Null only when the DataSet received no table.
            return null;
        }

        /// <summary>
        /// Save an entry to the database.
        /// </summary>
        /// <param name="entryData">Image name, window caption, date started, period id and the name of the user to whom the record belongs.</param>
        public void SaveEntry(string[] entryData)
        {
            if (entryData == null)
            {
                throw new ArgumentNullException("entryData");
            }

            // Only the first five elements are read; any further elements are ignored.
            if (entryData.Length < 5)
            {
                throw new ArgumentException("Length of array [entryData] is invalid.");
            }

            // The insert, the id lookup and the update all run on one connection, in this order,
            // because the update's target is derived from the new row's id.
            using (SQLiteConnection connection = new SQLiteConnection(connectionString))
            using (SQLiteCommand cmd = new SQLiteCommand())
            {
                // date_ended is set to the same value as date_started, so a new entry has zero
                // duration until a later SaveEntry or IncrementTimeEllapsed stamps its end.
                const string SQLInsertEntry = @"
                        insert into [JournalEntries] 
                        (image_name, window_caption, date_started, date_ended, period_id, [user]) 
                        values 
                        (@image_name, @window_caption, @date_started, @date_ended, @period_id, @user_name)";

                cmd.CommandText = SQLInsertEntry;
                cmd.CommandType = CommandType.Text;
                cmd.Connection = connection;
                connection.Open();
                cmd.Parameters.AddWithValue("@image_name", entryData[0]);
                cmd.Parameters.AddWithValue("@window_caption", entryData[1]);
                // DateTime.Parse uses the current culture and throws FormatException for text it
                // cannot read; the same element feeds both the start and the end.
                cmd.Parameters.AddWithValue("@date_started", DateTime.Parse(entryData[2]).Ticks);
                cmd.Parameters.AddWithValue("@date_ended", DateTime.Parse(entryData[2]).Ticks);
                // The period id and the user name are bound as the strings given in the array.
                cmd.Parameters.AddWithValue("@period_id", entryData[3]);
                cmd.Parameters.AddWithValue("@user_name", entryData[4]);

                // Execute query.
                cmd.ExecuteNonQuery();

                // Get id of the last inserted record.
                const string SQLGetJournalEntryId = @"select max(Id) from [JournalEntries]";
                // This takes the highest id in the whole table, across all users.
                cmd.CommandText = SQLGetJournalEntryId;
                int lastId = 0;
                object result = cmd.ExecuteScalar();
                if (result != System.DBNull.Value)
                {
                    // For example, if the new row got id 42, lastId becomes 41 and that row's end
                    // is set to now. The update touches no row if no entry has the computed id,
                    // such as when the new row has id 1 and no row has id 0.
                    lastId = Convert.ToInt32(result);
                    lastId--;

                    // Record the ticks of the journal entry before this one. 
                    // Used for counting the precise usage of an application in cases when user switches between apps very quickly.                
                    const string SQLUpdateNextToLastEntry = @"update [JournalEntries] set date_ended = '{0}' where [id] = @nextToLastId";
                    // The end time is the current DateTime.Now rather than the new entry's parsed
                    // start. It is formatted into the SQL text as a quoted literal, while the id
                    // is bound as a parameter.
                    cmd.CommandText = string.Format(SQLUpdateNextToLastEntry, DateTime.Now.Ticks);
                    // Clearing drops the six insert parameters before the single id parameter is
                    // bound.
                    cmd.Parameters.Clear();
                    cmd.Parameters.AddWithValue("@nextToLastId", lastId.ToString());
                    cmd.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Deletes the old entries.
        /// </summary>
        /// <param name="olderThanInDays">The entries that are older than (in days).</param>
        public void DeleteOldEntries(int olderThanInDays)
        {
            // There is no argument check: with olderThanInDays 0, every row that started before
            // today's midnight is removed, and negative values reach later start times too.
            using (SQLiteConnection connection = new SQLiteConnection(connectionString))
            using (SQLiteCommand cmd = new SQLiteCommand())
            {
                // 24 * 60 * 60 * 1000 * 10000 is 864,000,000,000, the ticks in a day. With 30
                // days, rows that started more than 25,920,000,000,000 ticks before today's
                // midnight are removed. SQLite computes the product in 64-bit integers.
                const string SQLDeleteOldApplicationEntries = @"delete from [JournalEntries] where @today - date_started > @olderThanInDays * 24 * 60 * 60 * 1000 * 10000";
                cmd.CommandText = SQLDeleteOldApplicationEntries;
                cmd.CommandType = CommandType.Text;
                // DateTime.Today is midnight local time, so an entry's age is measured from the
                // start of the current day, not from the current moment.
                cmd.Parameters.AddWithValue("@today", DateTime.Today.Ticks);
                cmd.Parameters.AddWithValue("@olderThanInDays", olderThanInDays);
                cmd.Connection = connection;
                connection.Open();
                cmd.ExecuteNonQuery();

                const string SQLDeleteOldPeriodEntries = @"delete from [Periods] where @today - date_started > @olderThanInDays * 24 * 60 * 60 * 1000 * 10000;
                        VACUUM;";
                // The parameters bound for the first delete stay on the command and serve this
                // text as well. VACUUM then rebuilds the database file to release the space freed
                // by both deletes.
                cmd.CommandText = SQLDeleteOldPeriodEntries;
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Periodically updates the time elapsed.
        /// If the application crashes the last sample will be no more 
        /// than 1 minute off.
        /// </summary>
        public void IncrementTimeEllapsed()
        {
            using (SQLiteConnection connection = new SQLiteConnection(connectionString))
            using (SQLiteCommand cmd = new SQLiteCommand())
            {
                // The current period is taken as the one with the highest id, whatever its user.
                const string SQLGetCurrentPeriodID = @"select max(Id)from [Periods]";

                cmd.CommandText = SQLGetCurrentPeriodID;
                cmd.CommandType = CommandType.Text;
                cmd.Connection = connection;
                connection.Open();

                int currentPeriodId = 0;
                object result = cmd.ExecuteScalar();
                // An empty Periods table gives DBNull.Value and the period step is skipped, but
                // the journal entry step below still runs.
                if (result != System.DBNull.Value)
                {
                    currentPeriodId = Convert.ToInt32(result);
                    const string SQLUpdatePeriodEndDate = @"update [Periods] set date_ended = '{0}' where [Id] = @currentPeriodId";
                    // Moves the period's end to now, so if the application stops, the recorded
                    // period misses only the time since the last call.
                    cmd.CommandText = string.Format(SQLUpdatePeriodEndDate, DateTime.Now.Ticks);
                    cmd.Parameters.AddWithValue("@currentPeriodId", currentPeriodId.ToString());
                    cmd.ExecuteNonQuery();
                }

                // The @currentPeriodId parameter is still attached while this select runs; it is
                // cleared before the entry update binds its own parameter.
                const string SQLGetCurrentEntryID = @"select max(Id)from [JournalEntries]";
                cmd.CommandText = SQLGetCurrentEntryID;

                int currentEntryId = 0;
                result = cmd.ExecuteScalar();
                if (result != System.DBNull.Value)
                {
                    currentEntryId = Convert.ToInt32(result);
                    const string SQLUpdateCurrentJournalEntryEndDate = @"update [JournalEntries] set date_ended = '{0}' where [Id] = @currentEntryId";
                    // Stamps the newest journal entry with the current time, extending the
                    // duration of the active application. The time is read again here, so it can
                    // differ slightly from the period's end.
                    cmd.CommandText = string.Format(SQLUpdateCurrentJournalEntryEndDate, DateTime.Now.Ticks);
                    cmd.Parameters.Clear();
                    cmd.Parameters.AddWithValue("@currentEntryId", currentEntryId.ToString());
                    cmd.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Logs the start of a period.
        /// </summary>
        /// <param name="dateStarted">The date and time started.</param>
        /// <param name="userName">Name of the user to whom the record belongs.</param>
        /// <returns>Id of the period.</returns>
        public int StartPeriod(DateTime dateStarted, string userName)
        {
            // Only null is rejected; an empty user name is stored as it is.
            if (userName == null)
            {
                throw new ArgumentNullException("userName");
            }

            // The same connection and command insert the period and then read back its id.
            using (SQLiteConnection connection = new SQLiteConnection(connectionString))
            {
                int periodId = 0;
                using (SQLiteCommand cmd = new SQLiteCommand())
                {
                    // date_ended starts at the current time, so the period has a near-zero length
                    // until IncrementTimeEllapsed or EndCurrentPeriod moves it. This value is
                    // formatted into the SQL text, while the start and user are bound.
                    string SQLInsertNewPeriod = string.Format(@"insert into [Periods] 
                                (date_started, date_ended, [user]) 
                                values 
                                (@dateStarted, '{0}', @userName)", DateTime.Now.Ticks);

                    cmd.CommandText = SQLInsertNewPeriod;
                    cmd.CommandType = CommandType.Text;
                    cmd.Connection = connection;
                    // dateStarted is bound as Ticks, as everywhere else, so the queries can compare it.
                    cmd.Parameters.AddWithValue("@dateStarted", dateStarted.Ticks);
                    cmd.Parameters.AddWithValue("@userName", userName);
                    connection.Open();
                    cmd.ExecuteNonQuery();

                    // Return the id of the new period
                    const string SQLGetPeriodID = @"select max(id) from [Periods]";
                    // The id is read as the highest one in the table after the insert, not through
                    // last_insert_rowid as in CreateTagForUser.
                    cmd.CommandText = SQLGetPeriodID;
                    periodId = Convert.ToInt32(cmd.ExecuteScalar());
                }

                return periodId;
            }
        }

        /// <summary>
        /// Ends the current period.
        /// </summary>
        public void EndCurrentPeriod()
        {
            using (SQLiteConnection connection = new SQLiteConnection(connectionString))
            using (SQLiteCommand cmd = new SQLiteCommand())
            {
                // Uses the same lookup as IncrementTimeEllapsed: the newest period by id, for any
                // user, gets its end set to now, and nothing happens if there are no periods. The
                // newest journal entry is not touched.
                const string SQLGetCurrentPeriodID = @"select max(Id)from [Periods]";

                cmd.CommandText = SQLGetCurrentPeriodID;
                cmd.CommandType = CommandType.Text;
                cmd.Connection = connection;
                connection.Open();

                int currentPeriodId = 0;
                object result = cmd.ExecuteScalar();
                if (result != System.DBNull.Value)
                {
                    currentPeriodId = Convert.ToInt32(result);
                    const string SQLUpdatePeriodEndDate = @"update [Periods] set date_ended = '{0}' where [Id] = @currentPeriodId";
                    cmd.CommandText = string.Format(SQLUpdatePeriodEndDate, DateTime.Now.Ticks);
                    cmd.Parameters.AddWithValue("@currentPeriodId", currentPeriodId.ToString());
                    cmd.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Saves the tag as the property of the user.
        /// </summary>
        /// <param name="tagLabel">The tag label.</param>
        /// <param name="userName">Name of the user.</param>
        public int CreateTagForUser(string tagLabel, string userName)
        {
            // Stays 0 if the query returns no id.
            int createdRecordId = 0;

            if (tagLabel == null)
            {
                // These exceptions name the parameter label; userName is not checked at all.
                throw new ArgumentNullException("label");
            }

            if (tagLabel.Length == 0)
            {
                throw new ArgumentException("Argument length is invalid.", "label");
            }

            using (SQLiteConnection connection = new SQLiteConnection(connectionString))
            using (SQLiteCommand cmd = new SQLiteCommand())
            {
                // Both statements run in one command. ExecuteScalar returns the first column of
                // the first row produced, which is the rowid SQLite assigned to the new tag on
                // this connection.
                const string SQLInsertTagForUser = @"insert into [Tags] (label,user) values (@label,@userName);
                                SELECT last_insert_rowid() as lastId";

                cmd.CommandText = SQLInsertTagForUser;
                cmd.CommandType = CommandType.Text;
                cmd.Connection = connection;
                cmd.Parameters.AddWithValue("@label", tagLabel);
                cmd.Parameters.AddWithValue("@userName", userName);
                connection.Open();
                object result = cmd.ExecuteScalar();
                if (result != System.DBNull.Value)
                {
                    createdRecordId = Convert.ToInt32(result);
                }
            }

            return createdRecordId;
        }

        /// <summary>
        /// Deletes the tag.
        /// </summary>
        /// <param name="tagId">The tag id.</param>
        public void DeleteTag(int tagId)
        {
            using (SQLiteConnection connection = new SQLiteConnection(connectionString))
            using (SQLiteCommand cmd = new SQLiteCommand())
            {
                // Link rows are removed before the tag itself, so no link is left pointing at a
                // deleted tag id. The one @tagId parameter serves both statements, and an unknown
                // id changes nothing.
                const string SQLDeleteTag = @"delete from [JournalEntries_Tags] where tag_id = @tagId;
                                   delete from [Tags] where id = @tagId;";

                cmd.CommandText = SQLDeleteTag;
                cmd.CommandType = CommandType.Text;
                cmd.Connection = connection;
                cmd.Parameters.AddWithValue("@tagId", tagId);
                connection.Open();
                cmd.ExecuteNonQuery();
            }
        }


        /// <summary>
        /// Retrieves the ids of the journal entries that carry a tag.
        /// </summary>
        /// <param name="tagId">The tag id.</param>
        /// <returns>Ids of the journal entries.</returns>
        public List<int> GetJournalEntriesIdsForTag(int tagId)
        {
            // Returned empty, not null, when no entry carries the tag.
            List<int> Ids = new List<int>();

            using (SQLiteConnection connection = new SQLiteConnection(connectionString))
            using (SQLiteCommand cmd = new SQLiteCommand())
            {
                const string SQLGetJournalEntriesIdsForTag = @"select journal_entry_id
                                from JournalEntries_Tags 
                                where 
                                tag_id = @tagId";

                cmd.CommandText = SQLGetJournalEntriesIdsForTag;
                cmd.CommandType = CommandType.Text;
                cmd.Connection = connection;
                connection.Open();
                cmd.Parameters.AddWithValue("@tagId", tagId);
                SQLiteDataReader dr = cmd.ExecuteReader();
                while (dr.Read())
                {
                    // dr[0] is journal_entry_id, the only column selected.
                    Ids.Add(Convert.ToInt32(dr[0]));
                }
            }

            return Ids;
        }

        /// <summary>
        /// Clears the tag on journal entry.
        /// </summary>
        /// <param name="journalId">The journal id.</param>
        public void ClearTagOnJournalEntry(int journalId)
        {
            using (SQLiteConnection connection = new SQLiteConnection(connectionString))
            using (SQLiteCommand cmd = new SQLiteCommand())
            {
                // Removes every tag link of the entry, so an entry with several tags ends with
                // none.
                const string SQLClearTagOnJournalEntry = @"delete from [JournalEntries_Tags] 
                                where journal_entry_id = @journalId;";

                cmd.CommandText = SQLClearTagOnJournalEntry;
                cmd.CommandType = CommandType.Text;
                cmd.Connection = connection;
                cmd.Parameters.AddWithValue("@journalId", journalId);
                connection.Open();
                cmd.ExecuteNonQuery();
            }
        }
        /// <summary>
        /// Assigns the tag to a journal entry.
        /// </summary>
        /// <param name="tagId">The tag id.</param>
        /// <param name="journalId">The journal id.</param>
        public void AssignTagToJournalEntry(int tagId, int journalId)
        {
            using (SQLiteConnection connection = new SQLiteConnection(connectionString))
            using (SQLiteCommand cmd = new SQLiteCommand())
            {
                // Works as an update-or-insert. Existing links of the entry are switched to the
                // new tag, so an entry with several links ends with all of them pointing at tagId.
                // Whether the tag exists is not checked.
                const string SQLAssignTagToJournalEntry = @"update [JournalEntries_Tags] set tag_id = @tagId 
                                where journal_entry_id = @journalId;";

                cmd.CommandText = SQLAssignTagToJournalEntry;
                cmd.CommandType = CommandType.Text;
                cmd.Connection = connection;
                cmd.Parameters.AddWithValue("@tagId", tagId);
                cmd.Parameters.AddWithValue("@journalId", journalId);
                connection.Open();
                int recAffected = cmd.ExecuteNonQuery();

                // Zero affected rows means the entry had no link yet; for example, untagged entry
                // 7 gets a new (7, tagId) row. The parameters already bound carry over to the
                // insert.
                if (recAffected == 0)
                {
                    const string SQLAssignTagToJournalEntryNotAssigned = @"insert into [JournalEntries_Tags] (journal_entry_id,tag_id) 
                                values (@journalId,@tagId);";

                    cmd.CommandText = SQLAssignTagToJournalEntryNotAssigned;
                    cmd.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Gets the tags avaiable for this user.
        /// </summary>
        /// <param name="userName">Name of the user.</param>
        /// <returns>List of tags.</returns>
        public List<Tag> GetTagsForUser(string userName)
        {
            // Returned empty when the user has no tags.
            List<Tag> tags = new List<Tag>();

            using (SQLiteConnection connection = new SQLiteConnection(connectionString))
            using (SQLiteCommand cmd = new SQLiteCommand())
            {
                // select * means the reader's column positions follow the Tags table layout; dr[0]
                // is read as the id and dr[1] as the label.
                const string SQLGetTagsForUser = @"select * from [Tags] where [user] = @userName";
                cmd.CommandText = SQLGetTagsForUser;
                cmd.CommandType = CommandType.Text;
                cmd.Parameters.AddWithValue("@userName", userName);
                cmd.Connection = connection;
                connection.Open();

                SQLiteDataReader dr = cmd.ExecuteReader();
                while (dr.Read())
                {
                    tags.Add(new Tag(Convert.ToInt32(dr[0]), dr[1].ToString()));
                }
            }

            return tags;
        }
    }
}
