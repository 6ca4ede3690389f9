/*
 * Appends one line per message to a log file under the local application data folder, creating the
 * folder on demand.
 */
using System;
using System.IO;

namespace MouseCrossingUI.Utils.LogMgr
{
    /// <summary>
    /// Appends timestamped lines to MouseCrossingUI.log in the user's local application data
    /// folder. Logging never throws.
    /// </summary>
    public static class LoggerManager
    {
        /// <summary>
        /// A single process-wide lock, so concurrent writers never interleave text within one line.
        /// </summary>
        private static readonly object LOCK = new object();
        private static readonly string logPath = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "MouseCrossingUI", "MouseCrossingUI.log");

        public static void WriteInfo(string message)
        {
            Write("INFO", message);
        }

        public static void WriteError(string message)
        {
            Write("ERROR", message);
        }

        private static void Write(string level, string message)
        {
            try
            {
                lock (LOCK)
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(logPath));
                    // Each line is the local time to milliseconds, the level in brackets, the
                    // message and a newline, e.g. a time followed by "[ERROR] connect failed".
                    File.AppendAllText(logPath, $"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} [{level}] {message}{Environment.NewLine}");
                }
            }
            catch (Exception)
            {
                // 日志失败不影响程序运行
            }
        }
    }
}
