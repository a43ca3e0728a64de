// Stand-in for the maker's TSCommon library: product ids, the product web links (buy, help,
// feedback, ...), the start-up link check and the updater's relaunch event. The stand-in opens no
// link and makes no network access: ids are 0, links and addresses are empty, no event is raised.
using System;

namespace TSCommon
{
    public enum ProductLinkType
    {
        BuyLink,
        Agreement,
        Feedback,
        ProductFeedBack,
        RescueUSB_TutorialLink,
        官网,
        WebSiteCoupon,
        WebSiteDownload,
        WebSiteHelp,
        WebSiteOnlineSupport,
        WebSiteUnRegister
    }

    public sealed class PidProvider
    {
        private static readonly PidProvider instance = new PidProvider();

        public static PidProvider Instance() => instance;

        public int GetPID() => 0;

        public int GetMainPID() => 0;

        public string GetHomeAddressForAboutShow() => string.Empty;

        public void JumpLink(ProductLinkType linkType, string parameter)
        {
        }
    }

    public sealed class ProductLinkService
    {
        private static readonly ProductLinkService instance = new ProductLinkService();

        public static ProductLinkService Instance() => instance;

        public void JumpLink(ProductLinkType linkType, string parameter)
        {
        }
    }

    public enum StartupUrl
    {
        None,
        Download,
        Coupon
    }

    public static class StartupUrlHelper
    {
        public static StartupUrl CheckOnStart(int pid, string arg1, string arg2, string arg3) => StartupUrl.None;
    }

    public sealed class CEventManager
    {
        private static readonly CEventManager instance = new CEventManager();

        public static CEventManager Instance() => instance;

        public event EventHandler UpdaterInstallWillRelanchHandler
        {
            add { }
            remove { }
        }
    }
}
