using System;
using System.Windows;
using System.Windows.Data;

namespace WindowsBackUp.Views
{
    public sealed class NullOrEmptyToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var usedcapavalue = value; 

            // Visible only for null, an empty string, or a non-string value, because the as-cast
            // turns a non-string into null. Any non-empty string collapses the element.
            return System.String.IsNullOrEmpty(usedcapavalue as string) ? Visibility.Visible : Visibility.Collapsed;
        }

        // No need to implement converting back on a one-way binding
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
