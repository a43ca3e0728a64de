using System;
using System.Linq;

/// <summary>
/// Flags of this client process. FirstFlag: the client was started by the backup service
/// (/servicestart), so it starts hidden in the tray. IsUpdateChecked: the automatic update check
/// has run. IsImporting: an image import is in progress.
/// </summary>
public static class FeatureFlags
{
    private static readonly bool startedByService =
        Environment.GetCommandLineArgs().Skip(1).Any(a => string.Equals(a, AutoStartHelper.ServiceStartArgument, StringComparison.OrdinalIgnoreCase));

    private static volatile bool updateChecked;
    private static volatile bool importing;

    public static bool FirstFlag() => startedByService;

    public static bool IsUpdateChecked() => updateChecked;

    public static void SetUpdateChecked(bool value) => updateChecked = value;

    public static bool IsImporting() => importing;

    public static void SetImporting(bool value) => importing = value;
}
