using System;
using Microsoft.Win32;

/// <summary>
/// Reads the Windows start count (BootId) that startup plans count from; the backup service
/// reads the same value to decide when a startup plan is due.
/// </summary>
public static class RegistryReader
{
    private const string BootIdKey = @"SYSTEM\CurrentControlSet\Control\Session Manager\Memory Management\PrefetchParameters";

    /// <summary>
    /// The current BootId, or -1 when it cannot be read.
    /// </summary>
    public static int ReadVersionFromRegistry()
    {
        try
        {
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(BootIdKey, false))
            {
                object value = key?.GetValue("BootId");
                return value == null ? -1 : Convert.ToInt32(value);
            }
        }
        catch (Exception ex)
        {
            AppLogger3.LogError(ex, "读取开机次数失败");
            return -1;
        }
    }
}
