// Stand-in for the maker's FeedbackCommon library (FeedbackCommon.Helpers): the feedback window,
// which sends the user's report and logs by mail, and the hooks the client fills for it. The
// window does not exist here: showing it does nothing, no hook is invoked, nothing is sent.
using System;
using System.Globalization;
using System.Windows;
using TS.Base;

namespace FeedbackCommon.Helpers
{
    public static class FeedBackHelper
    {
        public static void ShowFeedBackWin(CultureInfo culture, string versionInfo, Window owner)
        {
        }
    }

    /// <summary>Hooks that the client fills; the stand-in never invokes them.</summary>
    public static class CommonAction
    {
        public static Func<string> CompressLog;
        public static Func<object, bool> SendMailFunc;
        public static Action CustomerCenterAction;
        public static Action SupportAction;
        public static Action OrderFAQAction;
    }

    /// <summary>The result a send-mail hook returns: true when sent.</summary>
    public static class FeedbackResult
    {
        public const bool Ok = true;
    }

    /// <summary>The feedback window's logger; the window does not exist here, so nothing to do.</summary>
    public static class ResourceDictionaryHelper
    {
        public static void InitLogger(ILogBase log)
        {
        }
    }
}
