using WindowsBackUp.Models.Enums;
using System;
using System.Windows;
using System.Windows.Data;

namespace WindowsBackUp.Views
{
    /// <summary>
    /// Turns an error code into translated text. A code of 0, or a first value that is not an
    /// ErrorCode, yields Binding.DoNothing so the target keeps its current value.
    /// </summary>
    public sealed class ErrorCodeConverter : IMultiValueConverter
    {
        public object Convert(object[] value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {

            try
            {
                // values[0]    ErrorCode
                if (value != null)
                {
                    ErrorCode type = ErrorCode.Success;

                    if (value[0] is ErrorCode)
                        type = (ErrorCode)value[0];

                    // The numeric code is inserted into a format string before translation. Any
                    // exception, such as an empty array, also falls through to Binding.DoNothing.
                    if ((int)type == 0)
                        return Binding.DoNothing as object;
                    else
                        return LanguageManager.Translate(string.Format(ResourceLookup.aup(249326639), (int)type));

                }
            }
            catch
            {

            }
            return Binding.DoNothing;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
