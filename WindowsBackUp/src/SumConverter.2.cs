using System;
using System.Globalization;
using System.Windows.Data;

public sealed class SumConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        string text;
        if (value != null)
        {
            var source = value;
            text = source.ToString();
        }
        else
        {
            text = null;
        }

        // A null or unparsable value counts as 0, since TryParse sets its out value to 0 on
        // failure; parsing uses the current culture, not the culture argument.
        double.TryParse(text, out var first);
        double.TryParse(parameter?.ToString(), out var second);
        // Example: value "12" and parameter "8" give 20.0 as a boxed double.
        return first + second;
    }

    /// <summary>
    /// One-way only.
    /// </summary>
    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
