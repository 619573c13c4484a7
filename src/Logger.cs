/*
 * Appends timestamped, indented lines to one log file whose path is rebuilt from AppContext on
 * each write; a shared lock serializes appends within the process.
 */
using System;
using System.IO;

namespace AutoUpdate2
{
    /// <summary>
    /// Writes the AutoUpdate session log into the log folder.
    /// </summary>
    public static class Logger
    {
        private static readonly object _sync = new object();

        public static int IndentLevel { get; set; }

        public static string LogFilePath
        {
            // A null log folder becomes empty, leaving a bare file name that resolves against the
            // working directory.
            get { return Path.Combine(AppContext.ApplicationLogPath ?? string.Empty, AppContext.ApplicationLogFileName + ".log"); }
        }

        public static void LogToFile(string text)
        {
            // Four spaces per level, negatives count as zero: level 2 gives 8 spaces.
            string indent = new string(' ', Math.Max(IndentLevel, 0) * 4);
            lock (_sync)
            {
                File.AppendAllText(LogFilePath, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + indent + text + Environment.NewLine);
            }
        }

        public static void LogError(Exception ex)
        {
            LogToFile("ERROR: " + ex);
        }

        public static void LogSeparator()
        {
            LogToFile(new string('-', 80));
        }
    }
}
