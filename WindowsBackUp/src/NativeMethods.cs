/*
 * The client's Win32 calls (kernel32, shlwapi, user32) and the identity of this client process.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using WindowsBackUp.Helper;
using WindowsBackUp.Models.Common;

public static class NativeMethods
{
    /// <summary>
    /// Id of this client, made once per process; the helper is started with it and every pipe,
    /// shared-memory and event name of the helper carries it.
    /// </summary>
    public static readonly string ClientId = Guid.NewGuid().ToString("D");

    public static readonly int CurrentProcessId = Process.GetCurrentProcess().Id;

    public const string ProductName = Constant.ApplicationName;

    /// <summary>
    /// The helper's named events, opened through EventWaitHandle (the same kernel events on Windows;
    /// it also runs under Mono). The handle handed out is a key into this table.
    /// </summary>
    private static readonly ConcurrentDictionary<long, EventWaitHandle> openEvents = new ConcurrentDictionary<long, EventWaitHandle>();

    private static long lastEventKey;

    public static IntPtr OpenEvent(uint dwDesiredAccess, int bInheritHandle, string lpName)
    {
        try
        {
            EventWaitHandle handle = EventWaitHandle.OpenExisting(lpName);
            long key = Interlocked.Increment(ref lastEventKey);
            openEvents[key] = handle;
            return new IntPtr(key);
        }
        catch (Exception)
        {
            return IntPtr.Zero;
        }
    }

    public static bool SetEvent(IntPtr hEvent) => openEvents.TryGetValue(hEvent.ToInt64(), out EventWaitHandle handle) && handle.Set();

    public static bool ResetEvent(IntPtr hEvent) => openEvents.TryGetValue(hEvent.ToInt64(), out EventWaitHandle handle) && handle.Reset();

    /// <summary>0 when signalled, 0x102 (WAIT_TIMEOUT) on time-out, 0xFFFFFFFF (WAIT_FAILED) for an unknown handle.</summary>
    public static uint WaitForSingleObject(IntPtr hHandle, uint dwMilliseconds)
    {
        if (!openEvents.TryGetValue(hHandle.ToInt64(), out EventWaitHandle handle))
        {
            return uint.MaxValue;
        }
        return handle.WaitOne(dwMilliseconds == uint.MaxValue ? Timeout.Infinite : (int)dwMilliseconds) ? 0u : 0x102u;
    }

    public static bool CloseHandle(IntPtr hObject)
    {
        if (openEvents.TryRemove(hObject.ToInt64(), out EventWaitHandle handle))
        {
            handle.Dispose();
            return true;
        }
        return CloseNativeHandle(hObject);
    }

    [DllImport("kernel32.dll", SetLastError = true, EntryPoint = "CloseHandle")]
    private static extern bool CloseNativeHandle(IntPtr hObject);

    [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Unicode, EntryPoint = "FindFirstFileW")]
    public static extern IntPtr FindFirstFile(string lpFileName, ref FindFileData lpFindFileData);

    [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Unicode, EntryPoint = "FindNextFileW")]
    public static extern bool FindNextFile(IntPtr hFindFile, ref FindFileData lpFindFileData);

    [DllImport("kernel32.dll", SetLastError = true, EntryPoint = "FindClose")]
    public static extern bool FindClose(IntPtr hFindFile);

    [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Unicode, EntryPoint = "GetFileAttributesW")]
    public static extern uint GetFileAttributes(string lpFileName);

    [DllImport("kernel32.dll", SetLastError = true, EntryPoint = "GlobalMemoryStatusEx")]
    private static extern bool GlobalMemoryStatusEx(ref SystemMemoryInfo lpBuffer);

    [DllImport("kernel32.dll", SetLastError = true, EntryPoint = "GlobalMemoryStatusEx")]
    private static extern bool GlobalMemoryStatusEx(ref MemoryStatistics lpBuffer);

    [DllImport("shlwapi.dll", CharSet = CharSet.Unicode)]
    public static extern int StrCmpLogicalW(string psz1, string psz2);

    [DllImport("user32.dll")]
    public static extern IntPtr MonitorFromWindow(IntPtr hwnd, uint dwFlags);

    [DllImport("user32.dll", CharSet = CharSet.Auto)]
    public static extern bool GetMonitorInfo(IntPtr hMonitor, [In, Out] MONITORINFO lpmi);

    /// <summary>
    /// Physical memory and page file of the system, in bytes.
    /// </summary>
    public static SystemMemoryInfo GetMemoryStatus()
    {
        SystemMemoryInfo info = new SystemMemoryInfo();
        info.length = (uint)Marshal.SizeOf(typeof(SystemMemoryInfo));
        GlobalMemoryStatusEx(ref info);
        return info;
    }

    /// <summary>
    /// The same system memory figures, in the MemoryStatistics layout.
    /// </summary>
    public static MemoryStatistics GetMemoryStatistics()
    {
        MemoryStatistics statistics = new MemoryStatistics();
        statistics.Length = (uint)Marshal.SizeOf(typeof(MemoryStatistics));
        GlobalMemoryStatusEx(ref statistics);
        return statistics;
    }

    /// <summary>
    /// Whether a helper's exit code reports an error: anything but 0.
    /// </summary>
    public static bool IsErrorExitCode(int exitCode)
    {
        return exitCode != 0;
    }

    /// <summary>
    /// Deletes the running-marker file of the named helper (&lt;name&gt;.running beside the
    /// client) if there is one. With ignoreErrors a failure to delete is only skipped.
    /// </summary>
    public static void DelRunningFile(string name, bool ignoreErrors)
    {
        string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, name + ".running");
        try
        {
            if (File.Exists(path))
            {
                File.Delete(path);
            }
        }
        catch (Exception)
        {
            if (!ignoreErrors)
            {
                throw;
            }
        }
    }
}
