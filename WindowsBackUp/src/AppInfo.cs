using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Security;
using CommonRegister.Helpers;
using DllWrapper.Weblog;
using NLog;
using TS.Base;
using TS.Language;
using TSCommon;
using WindowsBackUp.Helper;

public sealed class AppInfo : IGABase
{
    private static readonly ILogger log;
    private static readonly int processBits;
    private static readonly object syncRoot;
    private static AppInfo instance;

    public static readonly string AppIdentifier;
    public static readonly string ProductCode;
    public static readonly string AppVersion;
    public static readonly string OsEdition;

    private static bool isRegistered;
    private static string gaSource;
    private static string userEmail;
    private static int pid;
    private static string osDescription;

    static AppInfo()
    {
        log = LogManager.GetCurrentClassLogger();
        processBits = Environment.Is64BitProcess ? 64 : 32;
        syncRoot = new object();
        // Field order matters here: AppVersion, OsEdition and the OS description must all be set
        // before InitializeGaState builds the GA source string from them.
        AppIdentifier = ExecutionGuard.GetString(249306029);
        ProductCode = WindowsBackUp.Views.AppInfo.Title;
        AppVersion = Assembly.GetEntryAssembly().GetName().Version.ToString(4);
        OsEdition = string.Empty;

        string trademark = WindowsBackUp.Views.AppInfo.Trademark;
        if (trademark == ExecutionGuard.GetString(249306010))
        {
            OsEdition = ExecutionGuard.GetString(249304177);
        }
        else if (trademark == ExecutionGuard.GetString(249305995))
        {
            OsEdition = ExecutionGuard.GetString(249305995);
        }
        else if (trademark == ExecutionGuard.GetString(249304189))
        {
            OsEdition = ExecutionGuard.GetString(249304167);
        }
        else
        {
            OsEdition = ExecutionGuard.GetString(249304167);
        }

        // This must run before InitializeGaState, which reads GetOsDescription into the source
        // string.
        SetOsDescription(BuildOsDescription());
        InitializeGaState();
    }

    public static AppInfo GetInstance()
    {
        if (instance == null)
        {
            // Double-checked locking: the second null test stops two threads that both passed the
            // first test from each creating an instance.
            lock (syncRoot)
            {
                if (instance == null)
                {
                    instance = new AppInfo();
                }
            }
        }
        return instance;
    }

    public static bool IsRegistered()
    {
        return isRegistered;
    }

    private static void SetRegistered(bool value)
    {
        isRegistered = value;
    }

    public static string GetGaSource()
    {
        return gaSource;
    }

    private static void SetGaSource(string value)
    {
        gaSource = value;
    }

    public static string GetUserEmail()
    {
        return userEmail;
    }

    private static void SetUserEmail(string value)
    {
        userEmail = value;
    }

    public static int GetPid()
    {
        return pid;
    }

    private static void SetPid(int value)
    {
        pid = value;
    }

    public static string GetOsDescription()
    {
        return osDescription;
    }

    private static void SetOsDescription(string value)
    {
        osDescription = value;
    }

    public static string BuildOsDescription()
    {
        string osName = string.Empty;
        Version version = Environment.OSVersion.Version;
        // The build number is tested before the major version because Windows 11 also reports
        // major version 10. The version reported by Environment.OSVersion depends on the
        // application manifest. An unmatched version leaves the name empty, but the suffix is
        // still appended.
        if (version.Build >= 22000)
        {
            osName = ExecutionGuard.GetString(249304157);
        }
        else if (version.Major == 10)
        {
            osName = ExecutionGuard.GetString(249304145);
        }
        else if (version.Major == 6 && version.Minor == 3)
        {
            osName = ExecutionGuard.GetString(249304133);
        }
        else if (version.Major == 6 && version.Minor == 2)
        {
            osName = ExecutionGuard.GetString(249304120);
        }
        else if (version.Major == 6 && version.Minor == 1)
        {
            osName = ExecutionGuard.GetString(249304109);
        }
        else if (version.Major == 6 && version.Minor == 0)
        {
            osName = ExecutionGuard.GetString(249304098);
        }
        else if (version.Major == 5)
        {
            osName = ExecutionGuard.GetString(249304083);
        }
        // The suffix depends on whether the operating system is 64-bit, not on the bitness of this
        // process.
        return osName + ExecutionGuard.GetString(249304069)
            + (Environment.Is64BitOperatingSystem ? ExecutionGuard.GetString(249323501) : ExecutionGuard.GetString(249304316));
    }

    public static void InitializeGaState()
    {
        SetPid(PidProvider.Instance().GetPID());
        SetUserEmail(NewRegisterBuyHelper.UserInfo?.email);
        SetRegistered(NewRegisterBuyHelper.IsRegisted);
        string registrationState = IsRegistered() ? ExecutionGuard.GetString(249318226) : ExecutionGuard.GetString(249318234);
        // The registration state is baked into the source string here. RefreshRegistration does
        // not rebuild it, so later reports carry the state from the last call to this method.
        SetGaSource(string.Concat(new string[]
        {
            ExecutionGuard.GetString(249304307), AppVersion,
            ExecutionGuard.GetString(249304295), registrationState,
            ExecutionGuard.GetString(249304283), WindowsBackUp.Views.AppInfo.Trademark,
            ExecutionGuard.GetString(249304271), OsEdition,
            ExecutionGuard.GetString(249304259), WindowsBackUp.Views.LanguageManager.Instance.NameMap[LanguageService.Instance.RegLanName],
            ExecutionGuard.GetString(249304247), GetOsDescription()
        }));
    }

    public static void RefreshRegistration()
    {
        // This updates the flag, pid and email only; GetGaSource keeps its earlier value.
        SetRegistered(RegistrationWrapper.Instance().IsRegsitered());
        SetPid(PidProvider.Instance().GetPID());
        SetUserEmail(RegistrationWrapper.Instance().GetRegEmail());
    }

    /// <summary>
    /// HandleProcessCorruptedStateExceptions lets the catch block also receive corrupted-state
    /// exceptions, such as access violations raised from the report call.
    /// </summary>
    [HandleProcessCorruptedStateExceptions]
    [SecurityCritical]
    public static void SendReport(TrackingEvent category, PageEvent action, string label)
    {
        // The log line is written outside the try, so it is recorded even when the report fails.
        AppLogger3.LogInfo(string.Format(ExecutionGuard.GetString(249304235), category, action, label));
        try
        {
            string actionName = action.ToString();
            if (actionName.Contains(ExecutionGuard.GetString(249304202)))
            {
                actionName = actionName.Replace(ExecutionGuard.GetString(249304202), string.Empty);
                // Insert at index 1 throws if the removal left an empty name; that exception is
                // caught and logged below.
                actionName = actionName.Insert(1, ExecutionGuard.GetString(249316980));
            }
            WeblogWrapper.Instance().GAReportAsyn(GetPid(), category.ToString(), actionName, label, GetGaSource(), GetUserEmail());
        }
        catch (Exception ex)
        {
            log.Error(ex);
        }
    }

    [HandleProcessCorruptedStateExceptions]
    [SecurityCritical]
    public static void SendMultiLabelReport(TrackingEvent category, PageEvent action, Dictionary<string, string> labels)
    {
        AppLogger3.LogInfo(string.Format(ExecutionGuard.GetString(249304235), category, action, SerializableHelper.SerializeJson(labels)));
        try
        {
            string actionName = action.ToString();
            if (actionName.Contains(ExecutionGuard.GetString(249304202)))
            {
                actionName = actionName.Replace(ExecutionGuard.GetString(249304202), string.Empty);
                actionName = actionName.Insert(1, ExecutionGuard.GetString(249316980));
            }
            WeblogWrapper.Instance().MultiLabelGAReportAsyn(GetPid(), category.ToString(), actionName, labels, GetGaSource(), GetUserEmail());
        }
        catch (Exception ex)
        {
            log.Error(ex);
        }
    }

    [HandleProcessCorruptedStateExceptions]
    [SecurityCritical]
    public static void SendReportSync(TrackingEvent category, PageEvent action, string label)
    {
        try
        {
            // This call is synchronous and blocks until the report call returns. It strips the
            // category name plus a separator from the action name.
            WeblogWrapper.Instance().GAReport(GetPid(), category.ToString(),
                action.ToString().Replace(category + ExecutionGuard.GetString(249326136), string.Empty),
                label, GetGaSource(), GetUserEmail());
        }
        catch (Exception ex)
        {
            log.Error(ex);
        }
    }

    public void SendGAReport(string category, string action, string label = "", bool isAsync = true)
    {
        try
        {
            if (isAsync)
            {
                WeblogWrapper.Instance().GAReportAsyn(GetPid(), category, action, label, GetGaSource(), GetUserEmail());
            }
            else
            {
                WeblogWrapper.Instance().GAReport(GetPid(), category, action, label, GetGaSource(), GetUserEmail());
            }
        }
        catch (Exception ex)
        {
            log.Error(ex);
        }
    }

    public void SendGAReport(int reportPid, string category, string action, string label, string source, string email = "", bool isAsync = true)
    {
    }
}
