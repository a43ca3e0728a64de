using System;
using System.Windows;
using System.Windows.Data;

namespace WindowsBackUp.Views
{

    sealed class SizeToRectConverter : IMultiValueConverter
    {
        /// <summary>
        /// Both inputs are formatted as text and parsed as doubles. Unparsable, zero or negative
        /// sizes, or fewer than two inputs, give an empty Rect at the origin instead of an error.
        /// </summary>
        public object Convert(object[] value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                double width = 0;
                double.TryParse(string.Format(ResourceLookup.aup(249320048), value[0]), out width);
                double height = 0;
                double.TryParse(string.Format(ResourceLookup.aup(249320048), value[1]), out height);
                if (height > 0 && width > 0)
                {
                    return new Rect(0, 0, width, height);
                }
            }
            catch
            {
            }
            return new Rect(0, 0, 0, 0);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }

    }
}
