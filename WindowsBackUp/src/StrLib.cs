using System;

/// <summary>
/// String helpers.
/// </summary>
public static class StrLib
{
    /// <summary>
    /// Whether text contains value, ignoring case; false when either is null or empty.
    /// </summary>
    public static bool Contains(string text, string value)
    {
        if (string.IsNullOrEmpty(text) || string.IsNullOrEmpty(value))
        {
            return false;
        }
        return text.IndexOf(value, StringComparison.OrdinalIgnoreCase) >= 0;
    }
}
