using System.Globalization;
using System.Windows;

public static class RegisterFacade
{
    private static int _showBuyRegTipTime = 0;

    //自动初始化时调用
    public static void CheckRegisterState()
    {
        // Any failure reading the culture, title or main window, or inside the register check, is
        // swallowed so that startup carries on.
        try
        {
            CultureInfo culture = TS.Language.LanguageService.Instance.CurrentLanguage.Culture;
            string appName = WindowsBackUp.Views.AppInfo.Title;
            Window parentWindow = System.Windows.Application.Current.MainWindow;
            CommonRegister.Helpers.RegisterHelper.AutoCheckRegisterState(culture, appName, parentWindow);
        }
        catch { }
    }

    /// <summary>
    /// 点击注册、点击购买菜单时调用
    /// </summary>
    public static void ShowRegisterDialog()
    {
        // Errors are swallowed so that a failing dialog does not break the register or buy menu
        // handler.
        try
        {
            CultureInfo culture = TS.Language.LanguageService.Instance.CurrentLanguage.Culture;
            string appName = WindowsBackUp.Views.AppInfo.Title;
            Window parentWindow = System.Windows.Application.Current.MainWindow;
            CommonRegister.Helpers.RegisterHelper.ShowReigster(culture, appName, parentWindow);
        }
        catch { }
    }

    public static void RunStartupTask()
    {
        FeedbackRegistration.ShowFeedback();
    }

    /// <summary>
    /// 检查是否已注册
    /// </summary>
    /// <returns>是否已注册</returns>
    public static bool IsRegistered(bool bIsExecLogic)
    {
        return DllWrapper.Weblog.__nabaa111dbbab812e2ffa3ab7.Instance().IsRegsitered() || DllWrapper.Weblog.__nabaa111dbbab812e2ffa3ab7.Instance().IsRegsitered();
    }

    public static void RecordPurchaseAndJump(string tipID, string tipTitle, string tipMessage, CommonRegister.Helpers.EnumBuyType tipType)
    {
        // Counts purchase jumps for the life of the process. Nothing in this class resets the
        // count.
        _showBuyRegTipTime++;
        TSCommon.PidProvider.Instance().JumpLink(TSCommon.ProductLinkType.BuyLink, string.Empty);
    }
}
