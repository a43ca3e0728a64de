/*
 * Turns launch at logon on or off by writing or deleting a value under the Windows Run registry
 * key that points at the current executable. Administrators write the machine-wide key and other
 * users write their own. The single lazily created instance records the executable path once, when
 * it is constructed, and SetStartupEnabled reuses it. Every failure is logged and never thrown.
 */
using System;
using Microsoft.Win32;
using System.Security.Principal;

public sealed class StartupManager
{
    private string sStartRegistryName = "YogurtUp";
    /// <summary>
    /// Set once by the constructor, and left empty if looking up the process module throws.
    /// </summary>
    private string sStartAppPath = String.Empty;

    public StartupManager()
    {
        try
        {
            string sAppPath = System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName;
            sStartAppPath = sAppPath;
        }
        catch (Exception e)
        {
            AppLogger3.LogInfo("AutoBootManager 中构造函数有异常：" + e.Message);
        }
    }

    /// <summary>
    /// Lazy's default mode runs the constructor exactly once, on the first GetInstance call, even
    /// when threads race.
    /// </summary>
    private static readonly Lazy<StartupManager> mInstance = new Lazy<StartupManager>(() => new StartupManager());

    public static StartupManager GetInstance()
    {
        return mInstance.Value;
    }

    /// <summary>
    /// 设置开机启动
    /// </summary>
    public void SetStartupEnabled(bool isAutoBoot)
    {
        string sSubKeyName = @"Software\Microsoft\Windows\CurrentVersion\Run";
        RegistryKey localReg = null;
        try
        {
            var wpb = new WindowsPrincipal(WindowsIdentity.GetCurrent());
            // The hive is picked on each call, so a value written during an administrator run
            // lives under LocalMachine and only an administrator call removes it.
            if (wpb.IsInRole(WindowsBuiltInRole.Administrator))
            {
                localReg = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(sSubKeyName, true);
            }
            else
            {
                localReg = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(sSubKeyName, true);
            }
            // OpenSubKey returns null when the Run key is absent in the chosen hive.
            if (localReg == null)
            {
                AppLogger3.LogInfo("启动项目中注册表无法操作，请检查是否有权限！");
                return;
            }
            if (string.IsNullOrWhiteSpace(sStartRegistryName))
            {
                AppLogger3.LogInfo("开机启动项名称不能为空，请检查！");
                return;
            }
            if (isAutoBoot == true)
            {
                localReg.SetValue(sStartRegistryName, sStartAppPath);
            }
            else
            {
                // DeleteValue throws for a missing value, so this check makes a second disable
                // call do nothing.
                if (localReg.GetValue(sStartRegistryName) != null)
                {
                    localReg.DeleteValue(sStartRegistryName);
                }
            }
        }
        catch (Exception err)
        {
            AppLogger3.LogInfo("设置开机启动项目时抛出异常,详细信息为：" + err.Message);
        }
        finally
        {
            // Runs on every path, including the early returns, so the key handle is always
            // released.
            if (localReg != null)
            {
                localReg.Close();
            }
        }
    }
}
