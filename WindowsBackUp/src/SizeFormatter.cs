using System;
using System.Globalization;

/// <summary>
/// Formats a byte count in the fitting binary unit (B, KB, MB, GB, TB; steps of 1024) with the
/// given number of decimals, e.g. 1610612736 with 1 decimal is "1.5 GB". Without the unit only
/// the number is returned. A value that is no number gives an empty string.
/// </summary>
public static class SizeFormatter
{
    private static readonly string[] Units = { "B", "KB", "MB", "GB", "TB" };
    private const int GigabyteIndex = 3;

    public static string FormatAdaptive(object value, int digits, FormatFlags flags, bool withUnit)
    {
        double bytes;
        try
        {
            bytes = Convert.ToDouble(value, CultureInfo.InvariantCulture);
        }
        catch (Exception)
        {
            return string.Empty;
        }
        int unit = flags == FormatFlags.B ? GigabyteIndex : FittingUnit(bytes);
        string separator = flags == FormatFlags.Compact ? string.Empty : " ";
        return Format(bytes, unit, Math.Max(0, digits), separator, withUnit);
    }

    internal static int FittingUnit(double bytes)
    {
        int unit = 0;
        double size = Math.Abs(bytes);
        while (size >= 1024 && unit < Units.Length - 1)
        {
            size /= 1024;
            unit++;
        }
        return unit;
    }

    internal static string Format(double bytes, int unit, int digits, string separator, bool withUnit)
    {
        double size = bytes / Math.Pow(1024, unit);
        string number = Math.Round(size, digits).ToString("F" + digits, CultureInfo.InvariantCulture);
        return withUnit ? number + separator + Units[unit] : number;
    }
}
