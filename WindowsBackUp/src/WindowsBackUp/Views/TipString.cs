namespace WindowsBackUp.Views
{
    /// <summary>
    /// Prompt texts of the purchase window and the main page, looked up by their own names.
    /// </summary>
    public static class TipString
    {
        public static string DeclarationHoursRemind => Localizer.GetLanguageStr(nameof(DeclarationHoursRemind));
        public static string OutOrderPage => Localizer.GetLanguageStr(nameof(OutOrderPage));
        public static string OutOrderPurchaseTime => Localizer.GetLanguageStr(nameof(OutOrderPurchaseTime));
        public static string OutOrderPurchaseTimeSeconds => Localizer.GetLanguageStr(nameof(OutOrderPurchaseTimeSeconds));
        public static string OutOrderPurchaseTimeSecondsDefault => Localizer.GetLanguageStr(nameof(OutOrderPurchaseTimeSecondsDefault));
    }
}
