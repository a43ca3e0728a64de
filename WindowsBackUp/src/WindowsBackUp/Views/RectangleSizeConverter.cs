using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace WindowsBackUp.Views
{
    /// <summary>
    /// Maps a size to a Rect whose width shrinks in inverse proportion to it, with a fixed height.
    /// </summary>
    public sealed class RectangleSizeConverter : IValueConverter
    {

        private double width = 120;
        public double GetWidth()
        {
            return width;
        }

        public void SetWidth(double value)
        {
            width = value;
        }

        private double spacing = 0.06;
        public double GetSpacing()
        {
            return spacing;
        }

        public void SetSpacing(double value)
        {
            spacing = value;
        }

        private double height = 0.7;
        public double GetHeight()
        {
            return height;
        }

        public void SetHeight(double value)
        {
            height = value;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is double size)
            {
                // Sizes up to Width are clamped so the ratio never drops below 1.
                if (size <= GetWidth())
                {
                    size = GetWidth();
                }

                var ratio = size / GetWidth();

                // Example: size 240 and width 120 give ratio 2, so the result is
                // Rect(0,0,0.03,0.7).
                return new Rect(0,0, GetSpacing() / ratio, GetHeight());
            }

            return Rect.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }

    }
}
