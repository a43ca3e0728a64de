/*
 * Turns a percentage into degrees for a WPF binding, so that a progress value can drive an arc or
 * a rotation; conversion runs one way only.
 */
using System;
using System.Globalization;
using System.Windows.Data;

/// <summary>
/// 进度转换器
/// </summary>
public sealed class PercentToAngleConverter : IValueConverter
{
    /// <summary>
    /// 重写转换接口
    /// </summary>
    /// <param name="value"></param>
    /// <param name="targetType"></param>
    /// <param name="parameter"></param>
    /// <param name="culture"></param>
    /// <returns></returns>
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // Text that is not a number leaves parm at 0, which gives 0 degrees. Example: 25 becomes
        // 0.25 and then 90, and anything at or above 100 is held at 360.
        double.TryParse(value.ToString(), out double parm);
        parm = parm / 100;
        return parm >= 1 ? 360d : parm * 360d;
    }

    /// <summary>
    /// 暂未实现
    /// </summary>
    /// <param name="value"></param>
    /// <param name="targetType"></param>
    /// <param name="parameter"></param>
    /// <param name="culture"></param>
    /// <returns></returns>
    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
