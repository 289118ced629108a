/*
 * File logging behind a small ILogger interface. LogManager makes a new FileLogger on every call,
 * identified only by a name, and each write picks its target file from that name. The two logger
 * names in Constants go to the service-interface and runtime log files; every other name,
 * including type full names from GetLogger<T> and Log(), goes to the UI log file. One static lock
 * serialises the appends of all loggers to all files.
 */
using System;
using System.IO;
using SelraVio;

namespace QH2GOLogger
{
    public interface ILogger
    {
        void Debug(string message);
        void Info(string message);
        void Error(string message);
        void Fatal(string message);
    }

    /// <summary>
    /// Hands out the loggers; each writes its lines to the log file that Constants names for it.
    /// </summary>
    public static class LogManager
    {
        private static readonly object fileLock = new object();

        public static ILogger GetLogger<T>()
        {
            return GetLoggerByName(typeof(T).FullName);
        }

        public static ILogger GetLoggerByName(string name)
        {
            return new FileLogger(name);
        }

        public static ILogger Log(this object caller)
        {
            return GetLoggerByName(caller.GetType().FullName);
        }

        /// <summary>
        /// The caller is ignored here; only the name chooses the logger and so its file.
        /// </summary>
        public static ILogger Log(this object caller, string name)
        {
            return GetLoggerByName(name);
        }

        private static string GetLogFilePath(string loggerName)
        {
            switch (loggerName)
            {
                case Constants.POWERWALL_SERVICE_LOGGER_NAME:
                    return FileIO.GetServiceinterfaceLogFileAbsolutePath();
                case Constants.POWERWALL_RUNTIME_LOGGER_NAME:
                    return FileIO.GetRuntimeLogFileAbsolutePath();
                default:
                    return FileIO.GetPowerwallUILogFileAbsolutePath();
            }
        }

        private class FileLogger : ILogger
        {
            private readonly string name;

            public FileLogger(string name)
            {
                this.name = name;
            }

            public void Debug(string message) => Write("DEBUG", message);
            public void Info(string message) => Write("INFO", message);
            public void Error(string message) => Write("ERROR", message);
            public void Fatal(string message) => Write("FATAL", message);

            private void Write(string level, string message)
            {
                var path = GetLogFilePath(name);
                // Each line holds a millisecond timestamp, the level, the logger name in brackets
                // and the message, ended by the platform's newline.
                var line = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " " + level + " [" + name + "] " + message + Environment.NewLine;
                lock (fileLock)
                {
                    // CreateDirectory succeeds when the folder already exists, so every write can
                    // make sure the log folder is there without checking first.
                    Directory.CreateDirectory(Path.GetDirectoryName(path));
                    File.AppendAllText(path, line);
                }
            }
        }
    }
}
