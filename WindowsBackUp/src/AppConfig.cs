/*
 * The client's own settings, kept in Configures\AppConfig.ini beside the client: first launch
 * time, trial timer start, the "remind me" flag of the trial window, the purchase start time and
 * the download address of the rescue (PE) package. dlk()/Instance() are other names of
 * GetInstance(); dll/dlm/dln/cjx/gui/iej are the obfuscated names some callers use.
 */
using System;
using System.Globalization;
using System.IO;

public sealed class AppConfig
{
    private const string Section = "AppConfig";
    private const string FirstLaunchTimeKey = "FirstLaunchTime";
    private const string TimerSpanStartKey = "TimerSpanStart";
    private const string RemindKey = "Remind";
    private const string PurchaseStartTimeKey = "PurchaseStartTime";
    private const string PEDownloadUrlKey = "PEDownloadUrl";

    private static readonly Lazy<AppConfig> instance = new Lazy<AppConfig>(() => new AppConfig());

    private readonly object sync = new object();
    private readonly IniFile iniFile;

    private AppConfig()
    {
        string directory = Path.Combine(GetAppDirectory(), "Configures");
        iniFile = new IniFile(Path.Combine(directory, "AppConfig.ini"));
    }

    public static AppConfig GetInstance() => instance.Value;

    public static AppConfig Instance() => instance.Value;

    public static AppConfig dlk() => instance.Value;

    /// <summary>
    /// Folder of the client.
    /// </summary>
    public string GetAppDirectory()
    {
        return AppDomain.CurrentDomain.BaseDirectory;
    }

    public string GetRootPath()
    {
        return GetAppDirectory();
    }

    /// <summary>
    /// True until the first launch time has been saved (SaveTextAlt).
    /// </summary>
    public bool IsFirstLaunch()
    {
        return string.IsNullOrEmpty(Read(FirstLaunchTimeKey));
    }

    /// <summary>
    /// Saves the first launch time.
    /// </summary>
    public void SaveTextAlt(string value)
    {
        Write(FirstLaunchTimeKey, value);
    }

    /// <summary>
    /// Whether the client has been in use for less than a day: the first launch time is unsaved
    /// or less than 24 hours ago. gui and iej are its names in the usage reports.
    /// </summary>
    public bool IsFirstDay()
    {
        string text = Read(FirstLaunchTimeKey);
        if (string.IsNullOrEmpty(text))
        {
            return true;
        }
        return DateTime.TryParse(text, CultureInfo.CurrentCulture, DateTimeStyles.None, out DateTime first)
            && (DateTime.Now - first).TotalHours < 24;
    }

    public bool gui() => IsFirstDay();

    public bool iej() => IsFirstDay();

    /// <summary>
    /// Start of the trial timer shown by the trial window (local time text), or empty.
    /// </summary>
    public string GetTimerSpanStart()
    {
        return Read(TimerSpanStartKey);
    }

    public string dln() => GetTimerSpanStart();

    public void SaveText(string value)
    {
        Write(TimerSpanStartKey, value);
    }

    public void dlm(string value) => SaveText(value);

    /// <summary>
    /// Whether the trial window still reminds the user; true until "do not remind" is ticked.
    /// </summary>
    public bool HasPendingReminder()
    {
        return !bool.TryParse(Read(RemindKey), out bool remind) || remind;
    }

    public void SaveFlagAlt(bool remind)
    {
        Write(RemindKey, remind.ToString());
    }

    public void dll(bool remind) => SaveFlagAlt(remind);

    /// <summary>
    /// When the user started a purchase (local time text), or empty.
    /// </summary>
    public string GetPurchaseStartTime()
    {
        return Read(PurchaseStartTimeKey);
    }

    /// <summary>
    /// Download address of the rescue (PE) package, or empty when none is configured.
    /// </summary>
    public string GetLastSetting()
    {
        return Read(PEDownloadUrlKey);
    }

    public string dlm() => GetLastSetting();

    public string cjx() => GetLastSetting();

    private string Read(string key)
    {
        lock (sync)
        {
            return iniFile.GetKeyValue(Section, key, string.Empty) ?? string.Empty;
        }
    }

    private void Write(string key, string value)
    {
        lock (sync)
        {
            iniFile.SetKeyValue(Section, key, value ?? string.Empty);
            Directory.CreateDirectory(Path.Combine(GetAppDirectory(), "Configures"));
            iniFile.Save();
        }
    }
}
