using NLog;
using System;
using System.IO;
using System.Linq;
using System.Reflection;

namespace ObvoTia.Helpers
{
    /// <summary>
    /// Thin wrappers over one NLog logger. Every call swallows its own exceptions, so logging never
    /// throws to the caller.
    /// </summary>
    public static class LoggerHelper
    {
        /// <summary>
        /// The logger is named after this class, so every entry carries LoggerHelper's name rather
        /// than the caller's.
        /// </summary>
        private static readonly ILogger _logger = LogManager.GetCurrentClassLogger();

        public static void DeleteHistoryLog()
        {
            try
            {
                // Searches only the entry assembly's folder, not its subfolders. With no entry
                // assembly, the exception is swallowed and nothing is deleted.
                var logFilePaths = Directory.GetFiles(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), "*.zip");
                if (logFilePaths != null && logFilePaths.Length != 0)
                {
                    // Uses local time. For example, at 10:00 a zip last written at 10:00 the day
                    // before or earlier is removed.
                    foreach (var filePath in logFilePaths.Where(p => new FileInfo(p).LastWriteTime <= DateTime.Now.AddDays(-1)))
                    {
                        // 删除一天以前的日志压缩文件
                        try
                        {
                            // A locked or protected file is skipped, and the rest are still
                            // processed.
                            File.Delete(filePath);
                        }
                        catch
                        {
                            // ignored
                        }
                    }
                }
            }
            catch
            {
                // ignored
            }
        }

        public static void Debug(Exception exception)
        {
            try
            {
                _logger?.Debug(exception);
            }
            catch
            {
                // ignored
            }
        }

        public static void Debug(string message)
        {
            try
            {
                _logger?.Debug(message);
            }
            catch
            {
                // ignored
            }
        }

        public static void Debug(Exception exception, string message)
        {
            try
            {
                _logger?.Debug(exception, message);
            }
            catch
            {
                // ignored
            }
        }

        public static void Info(Exception exception)
        {
            try
            {
                _logger?.Info(exception);
            }
            catch
            {
                // ignored
            }
        }

        public static void Info(string message)
        {
            try
            {
                _logger?.Info(message);
            }
            catch
            {
                // ignored
            }
        }

        public static void Info(Exception exception, string message)
        {
            try
            {
                _logger?.Info(exception, message);
            }
            catch
            {
                // ignored
            }
        }

        public static void Warn(Exception exception)
        {
            try
            {
                _logger?.Warn(exception);
            }
            catch
            {
                // ignored
            }
        }

        public static void Warn(string message)
        {
            try
            {
                _logger?.Warn(message);
            }
            catch
            {
                // ignored
            }
        }

        public static void Warn(Exception exception, string message)
        {
            try
            {
                _logger?.Warn(exception, message);
            }
            catch
            {
                // ignored
            }
        }

        public static void Error(Exception exception)
        {
            try
            {
                _logger?.Error(exception);
            }
            catch
            {
                // ignored
            }
        }

        public static void Error(string message)
        {
            try
            {
                _logger?.Error(message);
            }
            catch
            {
                // ignored
            }
        }

        public static void Error(Exception exception, string message)
        {
            try
            {
                _logger?.Error(exception, message);
            }
            catch
            {
                // ignored
            }
        }

        public static void Fatal(Exception exception)
        {
            try
            {
                _logger?.Fatal(exception);
            }
            catch
            {
                // ignored
            }
        }

        public static void Fatal(string message)
        {
            try
            {
                _logger?.Fatal(message);
            }
            catch
            {
                // ignored
            }
        }

        public static void Fatal(Exception exception, string message)
        {
            try
            {
                _logger?.Fatal(exception, message);
            }
            catch
            {
                // ignored
            }
        }

        public static void DebugWriteLineInfo(string message)
        {

        }

        public static void DebugWriteLineError(string message)
        {

        }
    }


}
