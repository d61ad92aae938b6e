using System;
using System.Data.SQLite;
using System.IO;
using System.Windows.Forms;
using EasyTime.DAL;

namespace EasyTime.Tests
{
    /// <summary>
    /// A fresh database file made from the schema that ships with the program.
    /// </summary>
    static class TestDatabase
    {
        public const string User = "tester";

        public static string Create()
        {
            // A new file name per call keeps tests from sharing data.
            string file = Path.Combine(Path.GetTempPath(), "easytime-" + Guid.NewGuid() + ".sqlite");
            string connectionString = "Data Source=" + file;
            // The schema script is read from beside the test assembly, so it must be copied to the
            // output directory.
            Execute(connectionString, File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "easytime.sql")));
            return connectionString;
        }

        public static void AddEntry(string connectionString, string imageName, string caption, DateTime started, int seconds, string user = User)
        {
            // Times are stored as ticks; 60 seconds puts the end 600,000,000 ticks after the
            // start.
            Execute(connectionString,
                "insert into JournalEntries (image_name, window_caption, date_started, date_ended, period_id, [user]) values (@image, @caption, @started, @ended, 1, @user)",
                "@image", imageName, "@caption", caption, "@started", started.Ticks,
                "@ended", started.AddSeconds(seconds).Ticks, "@user", user);
        }

        /// <summary>
        /// A grid bound to today's journal entries report, the newest entry first.
        /// </summary>
        public static DataGridView EntriesGrid(string connectionString)
        {
            int total;
            DataGridView grid = new DataGridView();
            // Without a BindingContext a grid that is not on a form creates no rows.
            grid.BindingContext = new BindingContext();
            grid.DataSource = new Database(connectionString).GetEntriesForPeriod(DateTime.Today, DateTime.Today.AddDays(1), 0, false, User, out total);
            return grid;
        }

        public static object Scalar(string connectionString, string sql, params object[] parameters)
        {
            using (SQLiteConnection connection = new SQLiteConnection(connectionString))
            using (SQLiteCommand cmd = new SQLiteCommand(sql, connection))
            {
                for (int i = 0; i < parameters.Length; i += 2)
                {
                    cmd.Parameters.AddWithValue((string)parameters[i], parameters[i + 1]);
                }
                connection.Open();
                return cmd.ExecuteScalar();
            }
        }

        public static void Execute(string connectionString, string sql, params object[] parameters)
        {
            Scalar(connectionString, sql, parameters);
        }
    }
}
