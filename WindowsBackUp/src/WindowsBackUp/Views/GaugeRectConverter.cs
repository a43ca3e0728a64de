namespace WindowsBackUp.Views
{
    using System;
    using System.Windows;
    using System.Windows.Data;

    /// <summary>
    /// Maps a length to a rectangle whose width shrinks as the length grows past MaxLength; the
    /// getter/setter pairs hold the three tuning values it uses.
    /// </summary>
    public sealed class GaugeRectConverter : IValueConverter
    {
        #region 全局缓存参数
        /// <summary>
        /// 图片完整大小
        /// </summary>
        private double maxLength = 120.0;
        /// <summary>
        /// 变化程度（越大，变暗越快。越小越慢）
        /// </summary>
        private double spacingRatio = 0.06;
        /// <summary>
        /// 图片高度比例
        /// </summary>
        private double barHeight = 0.7;

        /// <summary>
        /// 完整图片尺寸
        /// </summary>
        public double MaxLength()
        {
            return maxLength;
        }

        /// <summary>
        /// 完整图片大小
        /// </summary>
        public void MaxLength(double value)
        {
            maxLength = value;
        }

        /// <summary>
        /// 变化程度（越大，变暗越快。越小越慢）
        /// </summary>
        public double SpacingRatio()
        {
            return spacingRatio;
        }

        /// <summary>
        /// 变化程度（越大，变暗越快。越小越慢）
        /// </summary>
        public void SpacingRatio(double value)
        {
            spacingRatio = value;
        }

        /// <summary>
        /// 图片高度比例
        /// </summary>
        public double BarHeight()
        {
            return barHeight;
        }

        /// <summary>
        /// 图片高度比例
        /// </summary>
        public void BarHeight(double value)
        {
            barHeight = value;
        }


        #endregion

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Only a boxed double is accepted; an int or a string gives Rect.Empty.
            if (!(value is double)) { return Rect.Empty; }
            // 假如值比较小
            double length = (double)value;
            // Lengths up to MaxLength are clamped, so they all give the widest rectangle.
            if (length <= MaxLength()) { length = MaxLength(); }
            // Width is SpacingRatio divided by length/MaxLength: with the defaults, 60 gives 0.06
            // and 240 gives 0.06 / 2 = 0.03; height is always BarHeight (0.7).
            return new Rect(0, 0, SpacingRatio() / (length / MaxLength()), BarHeight());
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }
}
