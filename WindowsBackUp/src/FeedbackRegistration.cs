using FeedbackCommon.Helpers;
using FeedbackCommon.Models;
using System;
using System.Globalization;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using TS.Language;

public static class FeedbackRegistration
{
    private static string BCryptLogFile = string.Empty;
    /// <summary>
    /// The log path is resolved next to the application base directory.
    /// </summary>
    static FeedbackRegistration()
    {
        ResourceDictionaryHelper.InitLogger(AppLogger.GetInstance());
        BCryptLogFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "BCrypt.log");
        //压缩日志
        CommonAction.CompressLog += () =>
        {
            return string.Empty;
        };
    }

    public static void RegisterHandlers()
    {
        // Each call appends another handler, so calling this twice registers duplicates. Invoking
        // a combined Func returns the last handler's result.
        CommonAction.SendMailFunc = CommonAction.SendMailFunc + (data =>
        {
            return true;
        });
        CommonAction.CustomerCenterAction += (() =>
        {

        });
        CommonAction.SupportAction += () =>
        {
        };
        CommonAction.OrderFAQAction += () =>
        {
        };

    }

    /// <summary>
    /// Failures are logged and not rethrown. OsInfo has the form "&lt;VersionString&gt;_x64" or
    /// "&lt;VersionString&gt;_x86".
    /// </summary>
    public static void ShowFeedback()
    {
        try
        {
            var clientType = Environment.Is64BitProcess ? "x64" : "x86";
            CultureInfo culture = LanguageService.Instance.CurrentLanguage.Culture;
            string OsInfo = Environment.OSVersion.VersionString + "_" + clientType;
            System.Windows.Window win = Application.Current.MainWindow;
            FeedBackHelper.ShowFeedBackWin(culture, OsInfo, win);
        }
        catch (Exception ex)
        {
            string errorMsg = ex.Message;
            AppLogger3.LogError(ex, errorMsg);
        }
    }
}
