using System;

/// <summary>
/// Other names of the FileNameValidator helpers, and the conversion of a DateTime to Unix seconds.
/// </summary>
public static class TimeConverter
{
    private static readonly DateTime UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

    public static DateTime FromUnixSeconds(long seconds) => FileNameValidator.FromUnixSeconds(seconds);

    public static bool IsValidFileName(string name) => FileNameValidator.IsValidFileName(name);

    public static string ReplaceLast(string text, string oldValue, string newValue) => FileNameValidator.ReplaceLast(text, oldValue, newValue);

    public static long GetNow() => FileNameValidator.UnixTimeNow();

    /// <summary>
    /// Unix seconds of a DateTime (a local time is converted to UTC first).
    /// </summary>
    public static long GetNativeTimestampFromDateTime(DateTime time)
    {
        return (long)(time.ToUniversalTime() - UnixEpoch).TotalSeconds;
    }
}
