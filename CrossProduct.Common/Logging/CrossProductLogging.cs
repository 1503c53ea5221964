/*
 * Writes timestamped lines to the error and event log files under one lock. The file paths are
 * static properties that the host sets before any write. Error lines get an ERROR: or WARNING:
 * prefix.
 */
using System;
using System.IO;

namespace CrossProduct.Common.Logging
{
    /// <summary>
    /// Appends messages, with the date and time, to the HL7 log files.
    /// </summary>
    public static class CrossProductLogging
    {
        private static readonly object FileLock = new object();

        public static string ErrorLogFile { get; set; }
        public static string MessageLogFile { get; set; }
        public static string EventLogFile { get; set; }
        public static string ErrorLogViewFile { get; set; }
        public static string ErrorLogFileArchive { get; set; }

        public static void WriteErrorLogFile(string message)
        {
            WriteErrorLogFile(message, false);
        }

        public static void WriteErrorLogFile(string message, bool warning)
        {
            Append(ErrorLogFile, (warning ? "WARNING: " : "ERROR: ") + message);
        }

        public static void WriteEventLogFile(string message)
        {
            Append(EventLogFile, message);
        }

        private static void Append(string file, string message)
        {
            // The lock serializes appends from threads of this process, so lines do not
            // interleave. A path that is still null makes File.AppendAllText throw.
            lock (FileLock)
            {
                File.AppendAllText(file, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + message + Environment.NewLine);
            }
        }
    }
}
