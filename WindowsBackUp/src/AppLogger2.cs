/*
 * Usage statistics of the client: each event is a usage category, a UI event and a label (text
 * or named values). The event is written to the log and reported through the web-log library
 * with the client's pid, source and e-mail, like AppInfo's reports. The other method names are
 * the names the callers use for the same report; TrackEventImmediately reports synchronously.
 */
using System;
using System.Collections.Generic;
using DllWrapper.Weblog;
using WindowsBackUp.Helper;

public static class AppLogger2
{
    public static void LogEvent(UsageEventType category, UiEventType action, string label) => Report(category, action, label, false);

    public static void LogEvent(UsageEventType category, UiEventType action, Dictionary<string, string> labels) => Report(category, action, labels);

    public static void SendEvent(UsageEventType category, UiEventType action, string label) => Report(category, action, label, false);

    public static void SendEvent(UsageEventType category, UiEventType action, Dictionary<string, string> labels) => Report(category, action, labels);

    public static void SetDetailUILog(UsageEventType category, UiEventType action, string label) => Report(category, action, label, false);

    public static void SetDetailUILog(UsageEventType category, UiEventType action, Dictionary<string, string> labels) => Report(category, action, labels);

    public static void LogUsage(UsageEventType category, UiEventType action, string label) => Report(category, action, label, false);

    public static void Presenter(UsageEventType category, UiEventType action, string label) => Report(category, action, label, false);

    public static void TrackEvent(UsageEventType category, UiEventType action, string label) => Report(category, action, label, false);

    public static void TrackEventImmediately(UsageEventType category, UiEventType action, string label) => Report(category, action, label, true);

    private static void Report(UsageEventType category, UiEventType action, string label, bool immediately)
    {
        AppLogger3.LogInfo($"统计事件：{category},{action},{label}");
        try
        {
            if (immediately)
            {
                WeblogWrapper.Instance().GAReport(AppInfo.GetPid(), category.ToString(), action.ToString(), label ?? string.Empty, AppInfo.GetGaSource(), AppInfo.GetUserEmail());
            }
            else
            {
                WeblogWrapper.Instance().GAReportAsyn(AppInfo.GetPid(), category.ToString(), action.ToString(), label ?? string.Empty, AppInfo.GetGaSource(), AppInfo.GetUserEmail());
            }
        }
        catch (Exception ex)
        {
            AppLogger3.LogError(ex);
        }
    }

    private static void Report(UsageEventType category, UiEventType action, Dictionary<string, string> labels)
    {
        AppLogger3.LogInfo($"统计事件：{category},{action},{SerializableHelper.SerializeJson(labels)}");
        try
        {
            WeblogWrapper.Instance().MultiLabelGAReportAsyn(AppInfo.GetPid(), category.ToString(), action.ToString(), labels ?? new Dictionary<string, string>(), AppInfo.GetGaSource(), AppInfo.GetUserEmail());
        }
        catch (Exception ex)
        {
            AppLogger3.LogError(ex);
        }
    }
}
