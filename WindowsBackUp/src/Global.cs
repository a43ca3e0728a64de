/// <summary>
/// Values FeedbackSetup puts into the feedback version text and its link handlers. The web
/// addresses are not part of this source, so they are empty.
/// </summary>
public static class Global
{
    public static string QQUrl => string.Empty;

    public static string SupportUrl => string.Empty;

    public static string OrderFAQUrl => string.Empty;

    public static string Bit64 => "x64";

    public static string Bit32 => "x86";

    public static string Version => AppInfo.AppVersion;
}
