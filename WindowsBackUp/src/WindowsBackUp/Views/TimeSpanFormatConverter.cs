using System;
using System.Windows.Data;

namespace WindowsBackUp.Views
{
    /// <summary>
    /// Formats elapsed time as hours, minutes and seconds, each followed by a translated unit
    /// label.
    /// </summary>
    public sealed class TimeSpanFormatConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            object usedcapavalue = value;
            {
                if (value is TimeSpan)
                {
                    var time = (TimeSpan)usedcapavalue;

                    // Hours come from TotalHours truncated, so spans over a day keep counting; for
                    // example, 1 day 2:05:09 shows 26, 5 and 9.
                    int hour = (int)time.TotalHours;
                    int minute = time.Minutes;
                    int second = time.Seconds;

                    return string.Format(ResourceLookup.aup(249326815), new object[] { hour, LanguageManager.Translate(ResourceLookup.aup(249326779)), minute, LanguageManager.Translate(ResourceLookup.aup(249326746)), second, LanguageManager.Translate(ResourceLookup.aup(249326967)) });
                }
                // Any value that is not a TimeSpan, including null, gets a fixed fallback string.
                return ResourceLookup.aup(249326932);
            }
        }


        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return System.Windows.Data.Binding.DoNothing;
        }
    }
}
