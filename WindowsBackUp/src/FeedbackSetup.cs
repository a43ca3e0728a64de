/*
 * Connects the shared feedback library to this program. The static constructor hands the library
 * the logger, and RegisterFeedbackHandlers fills its CommonAction hooks with a mail result and web
 * links. ShowFeedback opens the library's window over the main window, passing a culture and a
 * version text.
 */
using FeedbackCommon.Helpers;
using System;
using System.Globalization;
using System.IO;
using System.Windows;
using TS.Base;
using TS.Language;
using TS.MvvmLight.Log;
using WindowsBackUp;
using static System.Environment;

public static class FeedbackSetup
{
    /// <summary>
    /// 日志存储路径
    /// </summary>
    private static string _info = string.Empty;

    /// <summary>
    /// Runs once, before the first use of any member, so the logger is set up before any handler is
    /// registered or any window is shown.
    /// </summary>
    static FeedbackSetup()
    {
        ResourceDictionaryHelper.InitLogger(AppLogger.GetInstance());
        _info = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "info.txt");
        // 压缩日志
        CommonAction.CompressLog += () =>
        {
            return null;
        };
    }
    /// <summary>
    /// 反馈
    /// </summary>
    public static void RegisterFeedbackHandlers()
    {
        //发送邮件
        CommonAction.SendMailFunc += (p) => { return FeedbackResult.Ok; };
        // Handlers are added with +=, so calling this method twice registers each one twice, and
        // one click would then open its page twice.
        CommonAction.CustomerCenterAction += () =>
        {
            System.Diagnostics.Process.Start(Global.QQUrl);
        };
        CommonAction.SupportAction += () => { System.Diagnostics.Process.Start(Global.SupportUrl); };
        CommonAction.OrderFAQAction += () => { System.Diagnostics.Process.Start(Global.OrderFAQUrl); };
    }

    /// <summary>
    /// 帮助反馈界面
    /// </summary>
    /// <returns></returns>
    public static void ShowFeedback()
    {
        try
        {
            // Is64BitProcess reports the process, not the OS, so a 32-bit build running on 64-bit
            // Windows shows Global.Bit32.
            string bitMode = Is64BitProcess ? Global.Bit64 : Global.Bit32;
            CultureInfo culture = LanguageService.Instance.CurrentLanguage.Culture;
            // 版本verison
            string version = $"{OSVersion.VersionString} {Global.Version}-{bitMode}";
            {
                Window mW = System.Windows.Application.Current.MainWindow;
                FeedbackCommon.Helpers.FeedBackHelper.ShowFeedBackWin(culture, version, mW);
            }
        }
        catch (Exception ex)
        {
            string error = ex.Message;
            AppLogger3.LogError(ex, error);
        }
    }
}
