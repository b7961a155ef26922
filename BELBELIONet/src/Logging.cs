using System;
using System.IO;

namespace BELBELIO.Common
{
    public enum LogLevel
    {
        DEBUG,
        INFO,
        WARN,
        ERROR
    }

    public enum LogType
    {
        verbose
    }

    /// <summary>
    /// Writes one line per message to OnlyQuareLin.log in the temp folder, in LogFormat.
    /// </summary>
    public static class Logging
    {
        public static string LogFormat = " ${time} ${logLevel}  ${logMessage}";

        static readonly string logFile = Path.Combine(Path.GetTempPath(), "OnlyQuareLin.log");
        static readonly object logLock = new object();

        public static void logMessage(string message)
        {
            write(message, LogLevel.DEBUG.ToString());
        }

        public static void logMessage(string message, LogLevel level)
        {
            write(message, level.ToString());
        }

        public static void logMessage(string message, LogType type)
        {
            write(message, type.ToString());
        }

        static void write(string message, string level)
        {
            // ${logMessage} is replaced last, so placeholder text inside a message is written
            // literally. Placeholders missing from LogFormat are simply dropped.
            string line = LogFormat.Replace("${time}", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff"))
                .Replace("${logLevel}", level)
                .Replace("${logMessage}", message);
            // Only IOException is swallowed, so a failed append loses that line. Other exceptions,
            // such as UnauthorizedAccessException, still reach the caller.
            try
            {
                // The lock serializes appends within this process only.
                lock (logLock)
                {
                    File.AppendAllText(logFile, line + Environment.NewLine);
                }
            }
            catch (IOException)
            {
            }
        }
    }
}
