using System.Windows;
using System.Windows.Media;

namespace WindowsBackUp.Views
{
    /// <summary>
    /// Bar control that compares two values against the Maximum - Minimum range. Each bar is a
    /// template Border scaled horizontally by its own ScaleTransform.
    /// </summary>
    public sealed class RangeBorderControl : System.Windows.Controls.ContentControl
    {

        /// <summary>
        /// 上半部分圆角矩形大小
        /// </summary>
        public static readonly System.Windows.DependencyProperty TopBorderCornerRadiusProperty = System.Windows.DependencyProperty.Register(ResourceLookup.aup(249319629), typeof(CornerRadius), typeof(RangeBorderControl), new PropertyMetadata(new CornerRadius(0)));

        /// <summary>
        /// 下半部分圆角矩形大小
        /// </summary>
        public static readonly System.Windows.DependencyProperty BottomBorderCornerRadiusProperty = System.Windows.DependencyProperty.Register(ResourceLookup.aup(249319435), typeof(CornerRadius), typeof(RangeBorderControl), new PropertyMetadata(new CornerRadius(0)));

        /// <summary>
        /// 中等长度圆角矩形大小
        /// </summary>
        public static readonly System.Windows.DependencyProperty MiddleBorderCornerRadiusProperty = System.Windows.DependencyProperty.Register(ResourceLookup.aup(249319660), typeof(CornerRadius), typeof(RangeBorderControl), new PropertyMetadata(new CornerRadius(0)));

        /// <summary>
        /// 上圆角矩形长度
        /// </summary>
        public static readonly System.Windows.DependencyProperty TopBorderValueProperty = System.Windows.DependencyProperty.Register(ResourceLookup.aup(249319601), typeof(double), typeof(RangeBorderControl), new PropertyMetadata(0d, PMetaChanged));

        /// <summary>
        /// 中等长度
        /// </summary>
        public static readonly System.Windows.DependencyProperty MiddledBorderValueProperty = System.Windows.DependencyProperty.Register(ResourceLookup.aup(249319580), typeof(double), typeof(RangeBorderControl), new PropertyMetadata(0d, PMetaChanged));

        /// <summary>
        /// 最小值
        /// </summary>
        public static readonly System.Windows.DependencyProperty MinimumProperty = System.Windows.DependencyProperty.Register(ResourceLookup.aup(249320550), typeof(double), typeof(RangeBorderControl), new PropertyMetadata(0d));

        /// <summary>
        /// 最大值
        /// </summary>  
        public static readonly System.Windows.DependencyProperty MaximumProperty = DependencyProperty.Register(ResourceLookup.aup(249320536), typeof(double), typeof(RangeBorderControl), new PropertyMetadata(100d, PMetaChanged));

        /// <summary>
        /// The default brush is parsed once at registration, so every instance shares it until
        /// UpdateBars assigns a new one.
        /// </summary>
        public static readonly System.Windows.DependencyProperty MiddleBrushProperty = System.Windows.DependencyProperty.Register(ResourceLookup.aup(249319555), typeof(System.Windows.Media.Brush), typeof(RangeBorderControl), new PropertyMetadata(new SolidColorBrush((System.Windows.Media.Color)ColorConverter.ConvertFromString(ResourceLookup.aup(249319793)))));

        public static readonly System.Windows.DependencyProperty IsHaveDiffProperty = DependencyProperty.Register(ResourceLookup.aup(249319779), typeof(bool), typeof(RangeBorderControl), new PropertyMetadata(false));

        /// <summary>
        /// Points the default style key at this type so the template comes from the theme style for
        /// RangeBorderControl.
        /// </summary>
        static RangeBorderControl()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(RangeBorderControl), new FrameworkPropertyMetadata(typeof(RangeBorderControl)));
        }

        /// <summary>
        /// 上半部分边框圆角矩形大小
        /// </summary>
        public CornerRadius TopBorderCornerRadius
        {
            get { return (CornerRadius)GetValue(TopBorderCornerRadiusProperty); }
            set { SetValue(TopBorderCornerRadiusProperty, value); }
        }
        /// <summary>
        /// 下半部分边框圆角矩形大小
        /// </summary>
        public CornerRadius BottomBorderCornerRadius
        {
            get { return (CornerRadius)GetValue(BottomBorderCornerRadiusProperty); }
            set { SetValue(BottomBorderCornerRadiusProperty, value); }
        }
        /// <summary>
        /// 中等长度
        /// </summary>
        public CornerRadius MiddleBorderCornerRadius
        {
            get { return (CornerRadius)GetValue(MiddleBorderCornerRadiusProperty); }
            set { SetValue(MiddleBorderCornerRadiusProperty, value); }
        }
        /// <summary>
        /// 上等长度属性
        /// </summary>
        public double TopBorderValue
        {
            get { return (double)GetValue(TopBorderValueProperty); }
            set { SetValue(TopBorderValueProperty, value); }
        }
        /// <summary>
        /// 中等长度
        /// </summary>
        public double MiddledBorderValue
        {
            get { return (double)GetValue(MiddledBorderValueProperty); }
            set { SetValue(MiddledBorderValueProperty, value); }
        }
        /// <summary>
        /// 最小值
        /// </summary>
        public double Minimum
        {
            get { return (double)GetValue(MinimumProperty); }
            set { SetValue(MinimumProperty, value); }
        }
        /// <summary>
        /// 最大值
        /// </summary>
        public double Maximum
        {
            get { return (double)GetValue(MaximumProperty); }
            set { SetValue(MaximumProperty, value); }
        }

        /// <summary>
        /// 中等长度颜色
        /// </summary>
        public System.Windows.Media.Brush MiddleBrush
        {
            get { return (System.Windows.Media.Brush)GetValue(MiddleBrushProperty); }
            set { SetValue(MiddleBrushProperty, value); }
        }
        /// <summary>
        /// 监听属性变化
        /// </summary>
        private static void PMetaChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Raised by TopBorderValue, MiddledBorderValue and Maximum. Changing Minimum alone
            // does not redraw the bars until one of these changes or the control loads.
            RangeBorderControl control = d as RangeBorderControl;
            if (control != null)
                control.UpdateBars();
        }

        public bool IsHaveDiff
        {
            get { return (bool)GetValue(IsHaveDiffProperty); }
            set { SetValue(IsHaveDiffProperty, value); }
        }
        /// <summary>
        /// 上半部分边框
        /// </summary>
        private System.Windows.Controls.Border topBorder;
        /// <summary>
        /// 上半部分边框柱状
        /// </summary>
        private System.Windows.Media.ScaleTransform topScale;
        /// <summary>
        /// 中等长度的柱状的边框
        /// </summary>
        private System.Windows.Controls.Border middleBorder;

        private System.Windows.Media.ScaleTransform middleScale;

        /// <summary>
        /// 模板填充
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            var control = this;

            // Template parts are found by name. If either border is missing, the scales stay null
            // and both update methods return without effect.
            control.topBorder = this.Template.FindName(ResourceLookup.aup(249319762), this) as System.Windows.Controls.Border;
            middleBorder = this.Template.FindName(ResourceLookup.aup(249319741), this) as System.Windows.Controls.Border;

            if (middleBorder == null)
                return;
            if (control.topBorder == null)
                return;
            // Each bar gets its own transform, starting at full width; later updates set only
            // ScaleX.
            topScale = new ScaleTransform()
            {
                ScaleX = 1,
                ScaleY = 1
            };

            control.topBorder.RenderTransform = topScale as Transform;

            middleScale = new ScaleTransform()
            {
                ScaleX = 1,
                ScaleY = 1
            };

            middleBorder.RenderTransform = middleScale as Transform;
            // Bars are first computed on Loaded, because property changes made before the template
            // is applied find no transforms.
            this.Loaded += RangeBorderControl_Loaded;
        }

        private void RangeBorderControl_Loaded(object sender, RoutedEventArgs e)
        {
            UpdateBars();
        }

        private void UpdateBars()
        {
            // Nothing is redrawn while either value is 0, and the bars keep their previous scale.
            if (MiddledBorderValue != 0 && TopBorderValue != 0)
            {
                // The larger value always drives the middle bar and the smaller one the top bar.
                // The brush shows which input was larger, and IsHaveDiff is true only when they
                // differ.
                if (MiddledBorderValue > TopBorderValue)
                {
                    IsHaveDiff = true;
                    MiddleBrush = new SolidColorBrush((System.Windows.Media.Color)ColorConverter.ConvertFromString(ResourceLookup.aup(249319717)));

                    UpdateTopBorder(TopBorderValue);
                    UpdateMiddleBorder(MiddledBorderValue);
                }
                else if (MiddledBorderValue == TopBorderValue)
                {
                    IsHaveDiff = false;
                    UpdateTopBorder(TopBorderValue);
                    UpdateMiddleBorder(MiddledBorderValue);

                }
                else
                {
                    MiddleBrush = new SolidColorBrush((System.Windows.Media.Color)ColorConverter.ConvertFromString(ResourceLookup.aup(249319701)));

                    UpdateTopBorder(MiddledBorderValue);
                    UpdateMiddleBorder(TopBorderValue);
                    IsHaveDiff = true;
                }
            }
        }
        /// <summary>
        /// The scale is value / (Maximum - Minimum), and the value is not offset by Minimum; for
        /// example, Maximum 100, Minimum 0 and value 25 give ScaleX 0.25. A value above the range,
        /// or a range of zero or less, leaves the bar unchanged.
        /// </summary>
        private void UpdateTopBorder(double value)
        {
            var control = this;
            if (control.topScale == null)
                return;
            var range = control.Maximum - control.Minimum;
            if (range <= 0 || value > range)
                return;

            control.topScale.ScaleX = value / range;

            // A floor of 0.03 keeps very small values visible as a sliver.
            if (control.topScale.ScaleX <= 0.03)
            {
                control.topScale.ScaleX = 0.03;
            }

            // The radius is divided by the scale to counter the horizontal squash; for example,
            // radius 4 at ScaleX 0.25 becomes 16 before scaling.
            var value1 = control.BottomBorderCornerRadius.TopLeft;
            var value2 = control.topScale.ScaleX > 0 ? value1 / control.topScale.ScaleX : value1;

            control.TopBorderCornerRadius = new CornerRadius(value2);
        }
        /// <summary>
        /// Follows the same rules as UpdateTopBorder but writes MiddleBorderCornerRadius.
        /// </summary>
        private void UpdateMiddleBorder(double value)
        {
            var control = this;
            if (control.middleScale == null)
                return;
            var max = control.Maximum - control.Minimum;
            if (max <= 0 || value > max)
                return;

            control.middleScale.ScaleX = value / max;

            if (control.middleScale.ScaleX <= 0.03)
            {
                control.middleScale.ScaleX = 0.03;
            }

            var value1 = control.BottomBorderCornerRadius.TopLeft;

            var value2 = control.middleScale.ScaleX > 0 ? value1 / control.middleScale.ScaleX : value1;

            control.MiddleBorderCornerRadius = new CornerRadius(value2);
        }
    }
}
