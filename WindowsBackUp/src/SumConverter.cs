/*
 * Adds the bound value and the converter parameter as integers for one-way bindings; ConvertBack
 * always throws, so a two-way binding fails when it writes back.
 */
using System;
using System.Linq;
using TS;
using System.Windows;
using System.Windows.Data;
using System.Globalization;

public sealed class SumConverter : IValueConverter
{
    /// <summary>
    /// 把输入的值进行处理后，返回输出的值
    /// </summary>
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {


        // A null or unparsable value or parameter counts as 0, and a negative sum is clamped to 0:
        // value "5" with parameter "-8" gives -3, which is returned as 0.
        int a = int.TryParse(value is null ? null : value.ToString(), out int intValue) ? intValue : 0;
        int.TryParse(parameter?.ToString(), out int intParameter);     //得到要加到的值
        return Math.Max(0, a + intParameter);
    }
    /// <summary>
    /// 把输入的值变为原来的值
    /// </summary>
    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {


        throw new NotImplementedException();


    }
}
