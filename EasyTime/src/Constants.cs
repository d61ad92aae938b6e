/*
 * Shared string constants: a marker key and display texts for an inactive PC or active screen
 * saver, plus log file paths.
 */
using System;
using System.IO;

namespace EasyTime
{
    /// <summary>
    /// Defines the constants used in this application.
    /// </summary>
    class Constants
    {
        public const String KEY_PC_INACTIVE = "$PC_INACTIVE$";

        public const String VALUE_PC_INACTIVE = "PC INACTIVE";

        public const String VALUE_SCRSVR_ACTIVE = "SCREEN SAVER";

        /// <summary>
        /// These paths are relative, so they resolve against the process's current working
        /// directory.
        /// </summary>
        public static String ErrorLogFile = Path.Combine("logs", "errors.log");
        public static String ErrorReportFile = Path.Combine("logs", "ErrorReport.txt");
        public static String FeedbackFile = Path.Combine("logs", "Feedback.txt");
    }
}
