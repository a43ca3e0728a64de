using System;
using System.Linq;
using System.Windows.Data;

public sealed class OffsetConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        string strValue = (value == null) ? null : value.ToString();
        int i;
        // An unparsable value or parameter counts as 0, and the sum is clamped at 0. For example,
        // "5" with "-8" gives 0, and "abc" with "3" gives 3.
        bool ret = int.TryParse(strValue, out i);
        int j;
        int.TryParse(parameter?.ToString(), out j);
        return System.Math.Max(0, i + j);
    }

    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
