/*
 * Wraps one NLog logger for the whole program behind static methods for each level, each taking an
 * exception, a message or both. Every method swallows its own errors, so a logging fault never
 * reaches the caller. Besides plain logging, the class writes a one-line memory summary and
 * deletes stale files from the program's folder when asked.
 */
using NLog;
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;

/// <summary>
/// 日志帮助类
/// </summary>
public static partial class AppLogger3
{
    /// <summary>
    /// Logger
    /// </summary>
    private static readonly Logger _logger = LogManager.GetCurrentClassLogger();

    /// <summary>
    /// 清理程序目录下的过期文件
    /// </summary>
    public static void CleanupStaleFiles()
    {
        try
        {
            // Only the folder holding the entry executable is searched, not its subfolders, using
            // the pattern string as given; each match is then tested with IsStaleFile.
            string[] files = Directory.GetFiles(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), "STALE_FILES_PATTERN");
            if (files != null && files.Length != 0)
            {
                foreach (string file in files.Where(IsStaleFile))
                {
                    // Each delete has its own try, so a locked or read-only file is skipped
                    // without stopping the rest; the outer catch covers a failed folder lookup.
                    try { File.Delete(file); }
                    catch { }
                }
            }
        }
        catch { }
    }

    private static bool IsStaleFile(string file)
    {
        return File.GetAttributes(file).HasFlag(FileAttributes.ReadOnly);
    }

    /// <summary>
    /// 记录系统内存信息
    /// </summary>
    public static void LogSystemInfo()
    {
        try
        {
            StringBuilder builder = new StringBuilder();
            // The native memory query and the process size are all byte counts, hence
            // SizeUnit.Byte on every FormatSize call.
            SystemMemoryInfo memory = NativeMethods.GetMemoryStatus();
            builder.Append("Process memory: " + UnitFormatter.FormatSize(SystemInfo.GetWorkingSetSize(), 0, SizeUnit.Byte, true));
            builder.Append(" Total physical: " + UnitFormatter.FormatSize(memory.totalPhysical, 0, SizeUnit.Byte, true));
            builder.Append(" Available physical: " + UnitFormatter.FormatSize(memory.availablePhysical, 0, SizeUnit.Byte, true));
            builder.Append(" Total page file: " + UnitFormatter.FormatSize(memory.totalPageFile, 0, SizeUnit.Byte, true));
            builder.Append(" Available page file: " + UnitFormatter.FormatSize(memory.availablePageFile, 0, SizeUnit.Byte, true));
            // All five figures go out as one Info entry, so they share a timestamp. Any failure
            // while gathering them drops the whole entry silently.
            _logger.Info(builder.ToString());
        }
        catch { }
    }

    #region Debug

    /// <summary>
    /// Debug
    /// </summary>
    /// <param name="exception">exception</param>
    public static void LogDebug(Exception exception)
    {
        // Every wrapper below has this shape: it forwards to the same NLog level and swallows any
        // exception, so a call made from inside a catch block cannot raise a second error.
        try { _logger?.Debug(exception); }
        catch { }
    }

    ///<summary>
    /// Message
    ///</summary>
    /// <param name="message">message</param>
    public static void LogDebug(string message)
    {
        try { _logger?.Debug(message); }
        catch { }
    }

    /// <summary>
    /// Debug
    /// </summary>
    /// <param name="exception"></param>
    /// <param name="message"></param>
    public static void LogDebug(Exception exception, string message)
    {
        // The exception and the message reach NLog together, so the entry keeps the stack trace
        // next to the caller's text.
        try { _logger?.Debug(exception, message); }
        catch { }
    }
    #endregion

    #region Info

    /// <summary>
    /// Info
    /// </summary>
    /// <param name="exception">exception</param>
    public static void LogInfo(Exception exception)
    {
        try { _logger?.Info(exception); }
        catch { }
    }

    /// <summary>
    /// Info
    /// </summary>
    /// <param name="message">message</param>
    public static void LogInfo(string message)
    {
        try { _logger?.Info(message); }
        catch { }
    }

    /// <summary>
    /// Info
    /// </summary>
    /// <param name="exception"></param>
    /// <param name="message"></param>
    public static void LogInfo(Exception exception, string message)
    {
        try { _logger?.Info(exception, message); }
        catch { }
    }
    #endregion

    #region Warn
    /// <summary>
    /// Warn
    /// </summary>
    /// <param name="exception">exception</param>
    public static void LogWarn(Exception exception)
    {
        try { _logger?.Warn(exception); }
        catch { }
    }

    /// <summary>
    /// Warn
    /// </summary>
    /// <param name="message">message</param>
    public static void LogWarn(string message)
    {
        try { _logger?.Warn(message); }
        catch { }
    }

    /// <summary>
    /// Warn
    /// </summary>
    /// <param name="exception"></param>
    /// <param name="message"></param>
    public static void LogWarn(Exception exception, string message)
    {
        try { _logger?.Warn(exception, message); }
        catch { }
    }
    #endregion

    #region Error
    /// <summary>
    /// Error
    /// </summary>
    /// <param name="exception">exception</param>
    public static void LogError(Exception exception)
    {
        // The archive and copy helpers send the exceptions they catch here.
        try { _logger?.Error(exception); }
        catch { }
    }

    /// <summary>
    /// Error
    /// </summary>
    /// <param name="message">message</param>
    public static void LogError(string message)
    {
        try { _logger?.Error(message); }
        catch { }
    }


    /// <summary>
    /// Error
    /// </summary>
    /// <param name="exception"></param>
    /// <param name="message"></param>
    public static void LogError(Exception exception, string message)
    {
        // ShowFeedback calls this overload, passing the exception together with its own Message as
        // the text.
        try { _logger?.Error(exception, message); }
        catch { }
    }
    #endregion

    #region Fatal
    /// <summary>
    /// Fatal
    /// </summary>
    /// <param name="exception">exception</param>
    public static void LogFatal(Exception exception)
    {
        try { _logger?.Fatal(exception); }
        catch { }
    }

    /// <summary>
    /// Fatal
    /// </summary>
    /// <param name="message">message</param>
    public static void LogFatal(string message)
    {
        try { _logger?.Fatal(message); }
        catch { }
    }


    /// <summary>
    /// Fatal
    /// </summary>
    /// <param name="exception"></param>
    /// <param name="message"></param>
    public static void LogFatal(Exception exception, string message)
    {
        try { _logger?.Fatal(exception, message); }
        catch { }
    }
    #endregion

    #region Trace
    /// <summary>
    /// Trace
    /// </summary>
    /// <param name="message">message</param>
    public static void TraceMessage(string message) { }

    /// <summary>
    /// Verbose
    /// </summary>
    /// <param name="message">message</param>
    public static void VerboseMessage(string message) { }
    #endregion
}
