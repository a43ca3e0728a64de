using System;
using System.Diagnostics;
using System.IO;

/// <summary>
/// File removal and the system commands of a system restore: rebuilding the boot files of a
/// Windows folder (bcdboot, UEFI for a GPT disk, BIOS otherwise) and leaving the rescue
/// environment (wpeutil reboot).
/// </summary>
public static class ShellCommands
{
    /// <summary>
    /// Deletes a file, or a folder with everything in it; a missing path is skipped and a
    /// failure is logged.
    /// </summary>
    public static void DeletePath(string path)
    {
        try
        {
            if (string.IsNullOrEmpty(path))
            {
                return;
            }
            if (File.Exists(path))
            {
                File.SetAttributes(path, FileAttributes.Normal);
                File.Delete(path);
            }
            else if (Directory.Exists(path))
            {
                Directory.Delete(path, true);
            }
        }
        catch (Exception ex)
        {
            AppLogger3.LogError(ex, "删除失败：" + path);
        }
    }

    public static void DeleteFileOrDirectory(string path) => DeletePath(path);

    /// <summary>
    /// Writes the boot files for the Windows on the given system drive (e.g. "C:").
    /// </summary>
    public static bool RunScriptWithOptions(bool isGpt, string systemDrive)
    {
        if (string.IsNullOrEmpty(systemDrive))
        {
            return false;
        }
        return WriteBootFiles(isGpt, Path.Combine(systemDrive.TrimEnd('\\') + "\\", "Windows"));
    }

    /// <summary>
    /// Writes the boot files for the given Windows folder (e.g. "C:\Windows").
    /// </summary>
    public static bool ExecuteAlternateScript(bool isGpt, string windowsFolder)
    {
        return WriteBootFiles(isGpt, windowsFolder);
    }

    /// <summary>
    /// Leaves the rescue environment by restarting the computer (wpeutil reboot). Returns false
    /// when wpeutil is not there, i.e. outside the rescue environment.
    /// </summary>
    public static bool TryRunShellAlternate()
    {
        string wpeutil = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.System), "wpeutil.exe");
        if (!File.Exists(wpeutil))
        {
            AppLogger3.LogWarn("不在PE环境中，未重启");
            return false;
        }
        return Run(wpeutil, "reboot");
    }

    private static bool WriteBootFiles(bool isGpt, string windowsFolder)
    {
        if (string.IsNullOrEmpty(windowsFolder))
        {
            return false;
        }
        string bcdboot = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.System), "bcdboot.exe");
        return Run(bcdboot, $"\"{windowsFolder}\" /f {(isGpt ? "UEFI" : "BIOS")}");
    }

    private static bool Run(string program, string arguments)
    {
        try
        {
            using (Process process = Process.Start(new ProcessStartInfo(program, arguments)
            {
                UseShellExecute = false,
                CreateNoWindow = true,
            }))
            {
                process.WaitForExit();
                AppLogger3.LogInfo($"{program} {arguments} 退出码：{process.ExitCode}");
                return process.ExitCode == 0;
            }
        }
        catch (Exception ex)
        {
            AppLogger3.LogError(ex, $"执行失败：{program} {arguments}");
            return false;
        }
    }
}
