using System;
using System.Linq;

/// <summary>
/// Flags of this client process. FirstFlag: the client was started by the backup service
/// (/servicestart), so it starts hidden in the tray. SecondFlag: the automatic update check has
/// run. ThirdFlag: an image import is in progress.
/// </summary>
public static class FeatureFlags
{
    private static readonly bool startedByService =
        Environment.GetCommandLineArgs().Skip(1).Any(a => string.Equals(a, AutoStartHelper.ServiceStartArgument, StringComparison.OrdinalIgnoreCase));

    private static volatile bool updateChecked;
    private static volatile bool importing;

    public static bool FirstFlag() => startedByService;

    public static bool SecondFlag() => updateChecked;

    public static void SecondFlag(bool value) => updateChecked = value;

    public static bool GetThirdFlag() => importing;

    public static void SetThirdFlag(bool value) => importing = value;

    public static void ThirdFlag(bool value) => importing = value;
}
