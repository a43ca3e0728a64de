/*
 * Builds a Rect at the origin from two bound values, width first and height second, for use where
 * layout needs a rectangle the size of an element.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace WindowsBackUp.Views
{
    internal sealed class SizeToRectConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                double _Width = 0.0;
                double _Height = 0.0;
                // Each value is formatted to text and parsed, so numbers, numeric strings and null
                // all pass through; a value that does not parse stays 0.
                double.TryParse(string.Format("{0}", values[0]), out _Width);
                double.TryParse(string.Format("{0}", values[1]), out _Height);
                if (_Height > 0.0)
                {
                    if (_Width > 0.0)
                    {
                        return new Rect(0.0, 0.0, _Width, _Height);
                    }
                }
            }
            catch
            {
            }
            // Reached when either side is not positive, such as 120 and 0, or when fewer than two
            // values arrive and the indexing throws.
            return new Rect(0.0, 0.0, 0.0, 0.0);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
