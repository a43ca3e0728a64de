using System;

/// <summary>
/// The current Unix time, and the conversion of a DateTime to Unix seconds.
/// </summary>
public static class TimeConverter
{
    private static readonly DateTime UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

    public static long GetNow() => FileNameValidator.UnixTimeNow();

    /// <summary>
    /// Unix seconds of a DateTime (a local time is converted to UTC first).
    /// </summary>
    public static long GetNativeTimestampFromDateTime(DateTime time)
    {
        return (long)(time.ToUniversalTime() - UnixEpoch).TotalSeconds;
    }
}
