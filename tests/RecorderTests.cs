using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using EasyTime.DAL;
using Xunit;

namespace EasyTime.Tests
{
    public class RecorderTests
    {
        [DllImport("libX11.so.6")]
        static extern IntPtr XOpenDisplay(string displayName);

        [DllImport("libX11.so.6")]
        static extern int XSetInputFocus(IntPtr display, IntPtr window, int revertTo, IntPtr time);

        [DllImport("libX11.so.6")]
        static extern int XResetScreenSaver(IntPtr display);

        [DllImport("libX11.so.6")]
        static extern int XCloseDisplay(IntPtr display);

        /// <summary>
        /// Gives the form the X input focus, which no window manager hands out under Xvfb, and
        /// counts as input, so that the user is not idle.
        /// </summary>
        static void Focus(Form form)
        {
            IntPtr display = XOpenDisplay(null);
            XSetInputFocus(display, form.Handle, 1, IntPtr.Zero);
            XResetScreenSaver(display);
            XCloseDisplay(display);
        }

        static object EndOf(string connectionString, string table)
        {
            return TestDatabase.Scalar(connectionString, "select date_ended from " + table + " order by id desc limit 1");
        }

        [Fact]
        public void SaveEntryClosesTheEntryBeforeIt()
        {
            string connectionString = TestDatabase.Create();
            Database db = new Database(connectionString);
            DateTime started = DateTime.Now.AddMinutes(-10);
            db.SaveEntry(new string[] { "/usr/bin/xterm", "first", started.ToString(), "1", TestDatabase.User });
            long before = DateTime.Now.Ticks;

            db.SaveEntry(new string[] { "/usr/bin/xclock", "second", DateTime.Now.ToString(), "1", TestDatabase.User });

            Assert.InRange(Convert.ToInt64(TestDatabase.Scalar(connectionString, "select date_ended from JournalEntries where window_caption = 'first'")), before, DateTime.Now.Ticks);
            Assert.Equal(TestDatabase.Scalar(connectionString, "select date_started from JournalEntries where window_caption = 'second'"), EndOf(connectionString, "JournalEntries"));
        }

        [Fact]
        public void IncrementTimeEllapsedAndEndCurrentPeriodMoveTheEndOfThePeriod()
        {
            string connectionString = TestDatabase.Create();
            Database db = new Database(connectionString);
            db.StartPeriod(DateTime.Now.AddHours(-1), TestDatabase.User);
            db.SaveEntry(new string[] { "/usr/bin/xterm", "first", DateTime.Now.AddHours(-1).ToString(), "1", TestDatabase.User });
            TestDatabase.Execute(connectionString, "update Periods set date_ended = 0; update JournalEntries set date_ended = 0");
            long before = DateTime.Now.Ticks;

            db.IncrementTimeEllapsed();
            Assert.InRange(Convert.ToInt64(EndOf(connectionString, "Periods")), before, DateTime.Now.Ticks);
            Assert.InRange(Convert.ToInt64(EndOf(connectionString, "JournalEntries")), before, DateTime.Now.Ticks);

            TestDatabase.Execute(connectionString, "update Periods set date_ended = 0");
            db.EndCurrentPeriod();
            Assert.InRange(Convert.ToInt64(EndOf(connectionString, "Periods")), before, DateTime.Now.Ticks);
        }

        [Fact]
        public void AChangedWindowGivesOneNewEntry()
        {
            string connectionString = TestDatabase.Create();
            Recorder recorder = new Recorder(connectionString);
            using (Form form = new Form())
            {
                form.Text = "first";
                form.Show();
                Application.DoEvents();
                Focus(form);
                recorder.Start();
                recorder.Step();
                object count = TestDatabase.Scalar(connectionString, "select count(*) from JournalEntries");

                recorder.Step();
                Assert.Equal(count, TestDatabase.Scalar(connectionString, "select count(*) from JournalEntries"));

                form.Text = "second";
                Application.DoEvents();
                recorder.Step();
                Assert.Equal((long)count + 1, TestDatabase.Scalar(connectionString, "select count(*) from JournalEntries"));
                Assert.Equal("second", TestDatabase.Scalar(connectionString, "select window_caption from JournalEntries order by id desc limit 1"));
                recorder.Stop();
            }
        }
    }
}
