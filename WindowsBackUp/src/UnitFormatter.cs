using System;
using System.Globalization;

/// <summary>
/// Formats a byte count in the fitting binary unit, like SizeFormatter with a space before the
/// unit; SizeUnit.Round drops the decimals.
/// </summary>
public static class UnitFormatter
{
    public static string FormatSize(object value, int digits, SizeUnit unit, bool withUnit)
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
        int decimals = unit == SizeUnit.Round ? 0 : Math.Max(0, digits);
        return SizeFormatter.Format(bytes, SizeFormatter.FittingUnit(bytes), decimals, " ", withUnit);
    }
}
