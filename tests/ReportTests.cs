using System;
using System.Data;
using EasyTime.DAL;
using Xunit;

namespace EasyTime.Tests
{
    public class ReportTests
    {
        static readonly DateTime Morning = DateTime.Today.AddHours(9);
        static readonly DateTime Tomorrow = DateTime.Today.AddDays(1);

        [Fact]
        public void EntriesAreKeptByTheMinimumDurationInSecondsOrPercent()
        {
            string connectionString = TestDatabase.Create();
            TestDatabase.AddEntry(connectionString, "/usr/bin/xterm", "long", Morning, 600);
            TestDatabase.AddEntry(connectionString, "/usr/bin/xclock", "medium", Morning.AddMinutes(10), 60);
            TestDatabase.AddEntry(connectionString, "/usr/bin/xterm", "short", Morning.AddMinutes(11), 30);
            TestDatabase.AddEntry(connectionString, "/usr/bin/xterm", "other user", Morning, 5000, "someone");
            Database db = new Database(connectionString);
            int total;

            DataTable entries = db.GetEntriesForPeriod(DateTime.Today, Tomorrow, 60, false, TestDatabase.User, out total);
            Assert.Equal(690, total);
            Assert.Equal(2, entries.Rows.Count);
            Assert.Equal("medium", entries.Rows[0]["window_caption"]);
            Assert.Equal(60L, Convert.ToInt64(entries.Rows[0]["duration"]));
            Assert.Equal(600L, Convert.ToInt64(entries.Rows[1]["duration"]));

            // 10 percent of 690 s is 69 s, so only the long entry stays.
            entries = db.GetEntriesForPeriod(DateTime.Today, Tomorrow, 10, true, TestDatabase.User, out total);
            Assert.Equal("long", ((DataRow)Assert.Single(entries.Rows))["window_caption"]);

            // A day with no entries gives no table and no time.
            Assert.Null(db.GetEntriesForPeriod(Tomorrow, Tomorrow.AddDays(1), 0, false, TestDatabase.User, out total));
            Assert.Equal(0, total);
        }

        [Fact]
        public void TotalsAreSummedPerApplication()
        {
            string connectionString = TestDatabase.Create();
            TestDatabase.AddEntry(connectionString, "/usr/bin/xterm", "one", Morning, 600);
            TestDatabase.AddEntry(connectionString, "/usr/bin/xclock", "clock", Morning.AddMinutes(10), 60);
            TestDatabase.AddEntry(connectionString, "/usr/bin/xterm", "two", Morning.AddMinutes(11), 120);
            int total;

            DataTable totals = new Database(connectionString).GetTotalsForPeriod(DateTime.Today, Tomorrow, 0, false, TestDatabase.User, out total);

            Assert.Equal(780, total);
            Assert.Equal(2, totals.Rows.Count);
            Assert.Equal("/usr/bin/xclock", totals.Rows[0]["image_name"]);
            Assert.Equal(TimeSpan.FromSeconds(60).Ticks, Convert.ToInt64(totals.Rows[0]["total_time"]));
            Assert.Equal(TimeSpan.FromSeconds(720).Ticks, Convert.ToInt64(totals.Rows[1]["total_time"]));
        }

        [Fact]
        public void AStartedPeriodIsActive()
        {
            Database db = new Database(TestDatabase.Create());

            int periodId = db.StartPeriod(DateTime.Now, TestDatabase.User);

            DataRow period = (DataRow)Assert.Single(db.GetActivePeriods(DateTime.Today, Tomorrow, TestDatabase.User).Rows);
            Assert.Equal(periodId, Convert.ToInt32(period["id"]));
            Assert.Empty(db.GetActivePeriods(DateTime.Today, Tomorrow, "someone").Rows);
        }

        [Fact]
        public void AnEmptyUserNameIsRefused()
        {
            Database db = new Database(TestDatabase.Create());
            int total;

            Assert.Throws<ArgumentException>(() => db.GetEntriesForPeriod(DateTime.Today, Tomorrow, 0, false, "", out total));
            Assert.Throws<ArgumentException>(() => db.GetTotalsForPeriod(DateTime.Today, Tomorrow, 0, false, "", out total));
            Assert.Throws<ArgumentException>(() => db.GetActivePeriods(DateTime.Today, Tomorrow, ""));
        }

        [Fact]
        public void DeleteOldEntriesKeepsWhatIsNewerThanTheDaysGiven()
        {
            string connectionString = TestDatabase.Create();
            TestDatabase.AddEntry(connectionString, "/usr/bin/xterm", "old", DateTime.Today.AddDays(-40), 60);
            TestDatabase.AddEntry(connectionString, "/usr/bin/xterm", "newer", DateTime.Today.AddDays(-10), 60);
            Database db = new Database(connectionString);
            db.StartPeriod(DateTime.Today.AddDays(-40), TestDatabase.User);
            db.StartPeriod(DateTime.Today.AddDays(-10), TestDatabase.User);

            db.DeleteOldEntries(30);

            Assert.Equal("newer", TestDatabase.Scalar(connectionString, "select group_concat(window_caption) from JournalEntries"));
            Assert.Equal(DateTime.Today.AddDays(-10).Ticks.ToString(), TestDatabase.Scalar(connectionString, "select group_concat(date_started) from Periods"));
        }
    }
}
