using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using NLog;

public static class FileCleanupLogger {
    private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();

    public static void DeleteMatchingFiles() {
        try {
            // Searches the folder of the entry executable, not the working directory, for files
            // whose names start with "Run20" and end in ".log".
            var runLogfiles = Directory.GetFiles(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), "Run20*.log");

            // Each delete has its own catch, so one file that cannot be removed does not stop the
            // rest. The outer catch covers a folder that cannot be read or a missing entry
            // assembly.
            if (runLogfiles != null && runLogfiles.Length > 0)
                foreach (var runLogfile in runLogfiles.Where(x => !File.GetAttributes(x).HasFlag(FileAttributes.ReadOnly)))
                    try {
                        File.Delete(runLogfile);
                    }
                    catch { }
        }
        catch {
        }
    }

    /// <summary>
    /// Collects five memory figures into a single Info entry. If any read or format throws, nothing
    /// at all is logged.
    /// </summary>
    public static void LogSystemInfo() {
        try {
            var builder = new StringBuilder();
            // Read once, so total, available, used and peak all come from the same snapshot.
            var memoryStatistics = NativeMethods.GetMemoryStatistics();
            builder.Append(ExecutionGuard.GetString(249303314) + SizeFormatter.FormatAdaptive((object)SystemInfo.GetWorkingSetSize(), (byte)0, default(FormatFlags), true));
            builder.Append(ExecutionGuard.GetString(249303538) + SizeFormatter.FormatAdaptive((object)memoryStatistics.TotalBytes, (byte)0, default(FormatFlags), true));
            builder.Append(ExecutionGuard.GetString(249303516) + SizeFormatter.FormatAdaptive((object)memoryStatistics.AvailableBytes, (byte)0, default(FormatFlags), true));
            builder.Append(ExecutionGuard.GetString(249303490) + SizeFormatter.FormatAdaptive((object)memoryStatistics.UsedBytes, (byte)0, default(FormatFlags), true));
            builder.Append(ExecutionGuard.GetString(249303460) + SizeFormatter.FormatAdaptive((object)memoryStatistics.PeakBytes, (byte)0, default(FormatFlags), true));

            // Written only after every figure is appended, so a failure part way through never
            // leaves a partial line.
            Logger.Info(builder.ToString());
        }
        catch {
        }
    }

    /// <summary>
    /// Every wrapper below swallows all exceptions, so a failing logger never reaches the caller.
    /// Each maps directly onto the NLog call of the same level and arguments.
    /// </summary>
    public static void LogDebug(Exception ex) {
        try {
            Logger?.Debug(ex);
        }
        catch {
            return;
        }
    }

    public static void LogDebug(string message) {
        try {
            Logger?.Debug(message);
        }
        catch {
            return;
        }
    }

    public static void LogDebug(Exception ex, string message) {
        try {
            Logger?.Debug(ex, message);
        }
        catch { }
    }

    public static void LogInfo(Exception ex) {
        try {
            Logger?.Info(ex);
        }
        catch {
            return;
        }
    }

    public static void LogInfo(string message) {
        try {
            Logger?.Info(message);
        }
        catch {
            return;
        }
    }

    public static void LogInfo(Exception ex, string message) {
        try {
            Logger?.Info(ex, message);
        }
        catch { }
    }

    public static void LogWarn(Exception ex) {
        try {
            Logger?.Warn(ex);
        }
        catch {
            return;
        }
    }

    public static void LogWarn(string message) {
        try {
            Logger?.Warn(message);
        }
        catch {
            return;
        }
    }

    public static void LogWarn(Exception ex, string message) {
        try {
            Logger?.Warn(ex, message);
        }
        catch { }
    }

    public static void LogError(Exception ex) {
        try {
            Logger?.Error(ex);
        }
        catch {
            return;
        }
    }

    public static void LogError(string message) {
        try {
            Logger?.Error(message);
        }
        catch {
            return;
        }
    }

    public static void LogError(Exception ex, string message) {
        try {
            Logger?.Error(ex, message);
        }
        catch { }
    }

    public static void LogFatal(Exception ex) {
        try {
            Logger?.Fatal(ex);
        }
        catch {
            return;
        }
    }

    public static void LogFatal(string message) {
        try {
            Logger?.Fatal(message);
        }
        catch {
            return;
        }
    }

    public static void LogFatal(Exception ex, string message) {
        try {
            Logger?.Fatal(ex, message);
        }
        catch { }
    }

    public static void LogTrace(string message) {
    }

    public static void LogNote(string message) {
    }
}
