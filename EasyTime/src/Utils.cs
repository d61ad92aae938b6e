using System;
using System.IO;

namespace EasyTime
{
    /// <summary>
    /// The journal database's connection string, and conversions between durations, seconds and
    /// ticks.
    /// </summary>
    class Utils
    {
        /// <summary>
        /// Connection string of the journal database named by the settings, under the common
        /// application data folder.
        /// </summary>
        public static string ConnectionString
        {
            get
            {
                return "Data Source=" + Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), Properties.Settings.Default.DatabaseFile);
            }
        }

        /// <summary>
        /// Whole seconds of a duration, the fraction dropped.
        /// </summary>
        public static int TimeSpanToSeconds(TimeSpan timeSpan)
        {
            return (int)(timeSpan.Ticks / TimeSpan.TicksPerSecond);
        }

        public static long SecondsToTicks(int seconds)
        {
            return seconds * TimeSpan.TicksPerSecond;
        }
    }
}
