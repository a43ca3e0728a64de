/*
 * Formats a TimeSpan as hours, minutes and seconds with localized unit labels, taking both the
 * format and the labels from the string resources.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace WindowsBackUp.Views
{
    public sealed class TimeSpanToTextConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is TimeSpan)
            {
                TimeSpan timeSpan = (TimeSpan)value;
                // Hours come from the truncated TotalHours, so whole days fold in: 1 day 2 h 3 min
                // 4 s gives 26, 3 and 4.
                int hours = (int)timeSpan.TotalHours;
                int minutes = timeSpan.Minutes;
                int seconds = timeSpan.Seconds;
                return string.Format(StringResources.eco(1379991588), new object[]
                {
                    hours,
                    Localizer.Translate(StringResources.eco(1379992008)),
                    minutes,
                    Localizer.Translate(StringResources.eco(1379992047)),
                    seconds,
                    Localizer.Translate(StringResources.eco(1379991948))
                });
            }
            // Any value that is not a TimeSpan, null included, yields this fixed resource text.
            return StringResources.eco(1379991889);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Returning DoNothing leaves the source unchanged on any update from target to source.
            return Binding.DoNothing;
        }
    }
}
