using System;
using System.Globalization;
using System.Windows.Data;

namespace WindowsBackUp.Views
{
    public sealed class TextFormatConverter : IValueConverter
    {

        /// <summary>
        /// Defaults to 1 and is passed straight to SizeFormatter as its mode.
        /// </summary>
        private byte mode = 1;
        public byte Mode
        {
            get
            {
                return mode;
            }
            set
            {
                mode = value;
            }
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null value and an empty formatted result both give an empty string, so the binding
            // never shows null.
            if (value == null)
            {
                return string.Empty;
            }

            string text = SizeFormatter.FormatAdaptive(value, Mode, FormatFlags.None, true);

            if (!string.IsNullOrEmpty(text))
            {
                return text;
            }

            return string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }

    }
}
