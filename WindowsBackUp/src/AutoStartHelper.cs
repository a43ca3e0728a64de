using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;

/// <summary>
/// 开机自启: the AutoStart switch in the [Settings] section of lanconfig.ini beside the client,
/// which the backup service reads before it starts the client, and the scheduled task through
/// which the service starts the client (with /servicestart).
/// </summary>
public static class AutoStartHelper
{
    /// <summary>
    /// Section of the AutoStart switch.
    /// </summary>
    public const string NewFrame = "Settings";

    public const string WakeUpTaskName = "RALLEBEXBackupService_WakeUpMainApp";

    public const string ServiceStartArgument = "/servicestart";

    /// <summary>
    /// Writes AutoStart=True/False into the section of the ini file, trying up to attempts times.
    /// Returns whether it was written.
    /// </summary>
    public static bool SetConfigInfo(string section, string iniPath, bool autoStart, int attempts)
    {
        for (int i = 0; i < Math.Max(1, attempts); i++)
        {
            try
            {
                IniFile ini = new IniFile(iniPath);
                ini.SetKeyValue(section, "AutoStart", autoStart ? "True" : "False");
                ini.Save();
                return true;
            }
            catch (Exception ex)
            {
                AppLogger3.LogError(ex, "写入开机自启配置失败：" + iniPath);
            }
        }
        return false;
    }

    /// <summary>
    /// Reads AutoStart from the section of the ini file as the service reads it: on only for
    /// "True" in any letter case; a missing file or key gives off.
    /// </summary>
    public static bool GetConfigInfo(string section, string iniPath)
    {
        return string.Equals(new IniFile(iniPath).GetKeyValue(section, "AutoStart", "False"), "True", StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Creates (or replaces) the scheduled task that starts the client with /servicestart for the
    /// current user. Returns whether schtasks succeeded.
    /// </summary>
    public static bool CreateTask()
    {
        try
        {
            string exePath = Assembly.GetEntryAssembly().Location;
            if (exePath.Contains("\"") || exePath.Contains("'"))
            {
                return false;
            }
            string system = Environment.GetFolderPath(Environment.SpecialFolder.System);
            string schtasks = string.IsNullOrEmpty(system) ? "schtasks.exe" : Path.Combine(system, "schtasks.exe");
            // The service's own helper (source shared with the service) registers the task it runs.
            return ObvoTia.Helpers.CreateSchtasksHelper.CreateAppWakeUpPlanTask(schtasks, WakeUpTaskName, exePath, ServiceStartArgument);
        }
        catch (Exception ex)
        {
            AppLogger3.LogError(ex, "创建开机启动计划任务失败");
            return false;
        }
    }
}
