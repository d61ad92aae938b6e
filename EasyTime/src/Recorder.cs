using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using EasyTime.DAL;
using EasyTime.Interop;

namespace EasyTime
{
    /// <summary>
    /// Records, as the journal entries of one period, which window the user works in.
    /// </summary>
    class Recorder
    {
        /// <summary>
        /// Minutes without input after which the PC counts as inactive.
        /// </summary>
        public const int IDLE_MINUTES = 5;

        Database db;
        int periodId;
        string lastImageName;
        string lastCaption;
        Timer timer = new Timer();
        int seconds;

        public Recorder(string connectionString)
        {
            db = new Database(connectionString);
            timer.Interval = 1000;
            timer.Tick += delegate { Tick(); };
        }

        /// <summary>
        /// Starts a period for the current user and records its first window.
        /// </summary>
        public void Start()
        {
            periodId = db.StartPeriod(DateTime.Now, Environment.UserName);
            Step();
            timer.Start();
        }

        /// <summary>
        /// Ends the period at the current time.
        /// </summary>
        public void Stop()
        {
            timer.Stop();
            db.EndCurrentPeriod();
        }

        /// <summary>
        /// Each second a step, and each minute the ends kept current, so that a crash loses no
        /// more than a minute. The timer stops while it works, and stays stopped when the work
        /// fails, so that the error is reported once.
        /// </summary>
        private void Tick()
        {
            timer.Stop();
            Step();
            if (++seconds % 60 == 0)
            {
                db.IncrementTimeEllapsed();
            }
            timer.Start();
        }

        /// <summary>
        /// Saves an entry when the image or the caption of the foreground window has changed since
        /// the last entry. An idle user or a running screen saver is saved once as inactive.
        /// </summary>
        public void Step()
        {
            string imageName;
            string caption;
            bool screenSaverRunning = false;
            Win32.LASTINPUTINFO lastInput = new Win32.LASTINPUTINFO();
            lastInput.cbSize = (uint)Marshal.SizeOf(lastInput);

            Win32.SystemParametersInfo(Win32.SPI_GETSCREENSAVERRUNNING, 0, ref screenSaverRunning, 0);
            if (screenSaverRunning)
            {
                imageName = Constants.KEY_PC_INACTIVE;
                caption = Constants.VALUE_SCRSVR_ACTIVE;
            }
            // Signed, so that a last input a few milliseconds ahead of the tick count is no idle time.
            else if (Win32.GetLastInputInfo(ref lastInput) && Environment.TickCount - (int)lastInput.dwTime >= IDLE_MINUTES * 60 * 1000)
            {
                imageName = Constants.KEY_PC_INACTIVE;
                caption = Constants.VALUE_PC_INACTIVE;
            }
            else
            {
                IntPtr hWnd = Win32.GetForegroundWindow();
                StringBuilder text = new StringBuilder(256);
                Win32.GetWindowText(hWnd, text, text.Capacity);
                caption = text.ToString();
                imageName = GetImageName(hWnd);
            }

            if (imageName != lastImageName || caption != lastCaption)
            {
                db.SaveEntry(new string[] { imageName, caption, DateTime.Now.ToString(), periodId.ToString(), Environment.UserName });
                lastImageName = imageName;
                lastCaption = caption;
            }
        }

        /// <summary>
        /// The full path of the image of the window's process; empty when there is no window, or
        /// when its process has exited or cannot be read.
        /// </summary>
        private static string GetImageName(IntPtr hWnd)
        {
            uint processId;
            Win32.GetWindowThreadProcessId(hWnd, out processId);
            if (processId != 0)
            {
                try
                {
                    return Process.GetProcessById((int)processId).MainModule.FileName;
                }
                catch (Exception)
                {
                }
            }
            return "";
        }
    }
}
