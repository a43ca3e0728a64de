using System;
using System.Windows;
using System.Windows.Data;

public sealed class VisibilityConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        // A null value or null parameter always hides. Hidden keeps the element's layout space,
        // where Collapsed would not.
        if (value == null || parameter == null)
            return Visibility.Hidden;
        //如果绑定的值，比如button1.content和绑定的参数类型相同则比较他们的值
        if (value.GetType() == parameter.GetType())
        {
            return value.Equals(parameter) ? Visibility.Visible : Visibility.Hidden;
        }
        // 将绑定的参数转换成绑定值类型，在进行比较
        return value.Equals(System.Convert.ChangeType(parameter, value.GetType(), System.Globalization.CultureInfo.InvariantCulture)) ? Visibility.Visible : Visibility.Hidden;
    }

    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        // One-way only. DoNothing leaves the source value unchanged.
        return Binding.DoNothing;
    }
}
