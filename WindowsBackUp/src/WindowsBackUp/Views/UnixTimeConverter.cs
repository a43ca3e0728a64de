using System;
using System.Globalization;
using System.Windows.Data;

namespace WindowsBackUp.Views
{
    /// <summary>
    /// 转换时间格式
    /// </summary>
    public sealed class UnixTimeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                // The value must be a boxed long. Any other type fails the unboxing and falls
                // through to DateTime.Now.
                var lTime = (long)value;
                // Zero or negative seconds mean no time, so an empty string is returned.
                if (lTime <= 0)
                {
                    return string.Empty;
                }

                return FileNameValidator.FromUnixSeconds(lTime);
            }
            catch
            {
                //ignored
            }

            return DateTime.Now;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }
}
