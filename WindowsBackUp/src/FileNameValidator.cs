using System;
using System.IO;

/// <summary>
/// Task-name checks and the Unix-time helpers the backup records use (seconds since
/// 1970-01-01 UTC).
/// </summary>
public static class FileNameValidator
{
    private static readonly DateTime UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

    /// <summary>
    /// The current time in Unix seconds.
    /// </summary>
    public static long UnixTimeNow()
    {
        return (long)(DateTime.UtcNow - UnixEpoch).TotalSeconds;
    }

    /// <summary>
    /// The local time of a Unix-seconds value.
    /// </summary>
    public static DateTime FromUnixSeconds(long seconds)
    {
        return UnixEpoch.AddSeconds(seconds).ToLocalTime();
    }

    /// <summary>
    /// Whether the name can be used as a file or folder name: not blank, no character Windows
    /// forbids in a file name, not ending in a dot or space, and shorter than 256 characters.
    /// </summary>
    public static bool IsValidFileName(string name)
    {
        if (string.IsNullOrWhiteSpace(name) || name.Length > 255)
        {
            return false;
        }
        if (name.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0 || name.IndexOfAny(new[] { '\\', '/', ':', '*', '?', '"', '<', '>', '|' }) >= 0)
        {
            return false;
        }
        return !name.EndsWith(".", StringComparison.Ordinal) && !name.EndsWith(" ", StringComparison.Ordinal);
    }

    /// <summary>
    /// Replaces the last occurrence of oldValue in text with newValue, e.g. the task name inside
    /// a save path. Returns an empty string when text or oldValue is empty or oldValue does not
    /// occur.
    /// </summary>
    public static string ReplaceLast(string text, string oldValue, string newValue)
    {
        if (string.IsNullOrEmpty(text) || string.IsNullOrEmpty(oldValue))
        {
            return string.Empty;
        }
        int index = text.LastIndexOf(oldValue, StringComparison.Ordinal);
        if (index < 0)
        {
            return string.Empty;
        }
        return text.Substring(0, index) + (newValue ?? string.Empty) + text.Substring(index + oldValue.Length);
    }
}
