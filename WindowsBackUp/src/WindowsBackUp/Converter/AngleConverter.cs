using System;
using System.Windows.Data;
using System.Globalization;

namespace WindowsBackUp.Converter
{
    public sealed class AngleConverter : IValueConverter
    {

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {     
            double val;
            // Null or unparsable input leaves val at 0, which gives 0 degrees.
            double.TryParse(value?.ToString(), out val);
            val = val / 100;
            // Scales a percentage to degrees, for example 25 becomes 90. Values of 100 or more are
            // capped at 360, but negative values are not clamped.
            if (val >= 1)
            {
                return 360.0;
            }
            else
            {
                return val * 360;
            }
        }

        /// <summary>
        /// This is a one-way conversion.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
