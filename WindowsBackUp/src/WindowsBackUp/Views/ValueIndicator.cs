using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace WindowsBackUp.Views
{
    /// <summary>
    /// 自定义水平进度条模板控件。
    /// </summary>
    [TemplatePart(Name = PART_ValueName, Type = typeof(Border))]
    public sealed class ValueIndicator : ContentControl
    {
        private const string PART_ValueName = "PART_value";

        private Border ValueElement;

        private ScaleTransform ScaleTransform;
       
        /// <summary>
        /// 控制背景的圆角
        /// </summary>
        public static readonly DependencyProperty BackgroundCornerRadiusProperty =
            DependencyProperty.Register(nameof(BackgroundCornerRadius), typeof(CornerRadius), typeof(ValueIndicator),
                                        new PropertyMetadata(new CornerRadius()));
        /// <summary>
        /// 控制进度的圆角
        /// </summary>
        public static readonly DependencyProperty ForegroundCornerRadiusProperty =
            DependencyProperty.Register(nameof(ForegroundCornerRadius), typeof(CornerRadius), typeof(ValueIndicator),
                                        new PropertyMetadata(new CornerRadius()));

        /// <summary>
        /// 控制进度大小
        /// </summary>
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register(nameof(Value), typeof(double), typeof(ValueIndicator),
                                        new PropertyMetadata(0.0, OnValueChanged));

        /// <summary>
        /// 进度的最小值
        /// </summary>
        public static readonly DependencyProperty MinimumProperty =
            DependencyProperty.Register(nameof(Minimum), typeof(double), typeof(ValueIndicator),
                                        new PropertyMetadata(0.0));

        /// <summary>
        /// 进度的最大值
        /// </summary>
        public static readonly DependencyProperty MaximumProperty =
            DependencyProperty.Register(nameof(Maximum), typeof(double), typeof(ValueIndicator),
                                        new PropertyMetadata(100.0, OnValueChanged));

        /// <summary>
        /// 控制进度前景褐后景颜色
        /// </summary>
        public static readonly DependencyProperty IsHighlightProperty =
            DependencyProperty.Register(nameof(IsHighlight), typeof(bool), typeof(ValueIndicator),
                                        new PropertyMetadata(false));

        /// <summary>
        /// 控制背景颜色
        /// </summary>
        public static readonly DependencyProperty IsOverLimitProperty =
            DependencyProperty.Register(nameof(IsOverLimit), typeof(bool), typeof(ValueIndicator),
                                        new PropertyMetadata(false));

        /// <summary>
        /// 控制背景显示和隐藏
        /// </summary>
        public static readonly DependencyProperty IsNullBackgroundProperty =
            DependencyProperty.Register(nameof(IsNullBackground), typeof(bool), typeof(ValueIndicator),
                                        new PropertyMetadata(false));

        /// <summary>
        /// 表示模板控件的背景层的圆角。
        /// </summary>
        /// <remarks>值可为<see cref="CornerRadius"/></remarks>
        public CornerRadius BackgroundCornerRadius
        {
            get => (CornerRadius)GetValue(BackgroundCornerRadiusProperty);
            set => SetValue(BackgroundCornerRadiusProperty, value);
        }

        /// <summary>
        /// 表示模板控件的前景层的圆角。
        /// </summary>
        /// <remarks>值可为<see cref="CornerRadius"/></remarks>
        public CornerRadius ForegroundCornerRadius
        {
            get => (CornerRadius)GetValue(ForegroundCornerRadiusProperty);
            set => SetValue(ForegroundCornerRadiusProperty, value);
        }
        /// <summary>
        /// 进度条的当前大小。
        /// </summary>
        /// <remarks>值可为<see cref="Double"/>。</remarks>
        public double Value
        {
            get => (double)GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        /// <summary>
        /// 进度条的最小大小。
        /// </summary>
        /// <remarks>值可为<see cref="Double"/>。</remarks>
        public double Minimum
        {
            get => (double)GetValue(MinimumProperty);
            set => SetValue(MinimumProperty, value);
        }

        /// <summary>
        /// 进度条的最大大小。
        /// </summary>
        /// <remarks>值可为<see cref="Double"/>。</remarks>
        public double Maximum
        {
            get => (double)GetValue(MaximumProperty);
            set => SetValue(MaximumProperty, value);
        }
        /// <summary>
        /// 是否高亮进度 true 为高亮
        /// </summary>
        /// <remarks>值可为<see cref="Boolean"/>，默认为<c>false</c>。</remarks>
        public bool IsHighlight
        {
            get => (bool)GetValue(IsHighlightProperty);
            set => SetValue(IsHighlightProperty, value);
        }
        /// <summary>
        /// 是否高亮背景 true 为高亮
        /// </summary>
        /// <remarks>值可为<see cref="Boolean"/>，默认为<c>false</c>。</remarks>
        public bool IsOverLimit
        {
            get => (bool)GetValue(IsOverLimitProperty);
            set => SetValue(IsOverLimitProperty, value);
        }
        /// <summary>
        /// 是否隐藏背景
        /// </summary>
        /// <remarks>值可为<see cref="Boolean"/>，默认为<c>false</c>。</remarks>
        public bool IsNullBackground
        {
            get => (bool)GetValue(IsNullBackgroundProperty);
            set => SetValue(IsNullBackgroundProperty, value);
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            ValueElement = GetTemplateChild(PART_ValueName) as Border;
            if (ValueElement == null) return;
            // With the default RenderTransformOrigin of (0,0), ScaleX shrinks the fill toward its
            // left edge.
            ScaleTransform = new ScaleTransform() { ScaleX = 1 ,ScaleY=1};
            // The scale is recomputed on Loaded because Value and Maximum may have been set before
            // the template existed.
            ValueElement.RenderTransform = ScaleTransform;
            // 添加加载事件处理，确保控件加载完成后再应用样式
            this.Loaded += IRLCProgressBar_Loaded;
            

        }
        /// <summary>
        /// 确保控件加载完成后再应用样式
        /// </summary>
        private void IRLCProgressBar_Loaded(object sender, RoutedEventArgs e)  => OnValueChanged(); 

        #region 私有方法。

        /// <summary>
        /// Value and Maximum share this callback. Changing Minimum alone does not rescale until one
        /// of them changes or Loaded fires.
        /// </summary>
        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
            => (d as ValueIndicator)?.OnValueChanged();

        private void OnValueChanged()
        {
            // Before the template is applied there is nothing to scale.
            if (ScaleTransform == null)
            {
                return;
            }

            // With Minimum 0, Maximum 100 and Value 25, ScaleX becomes 0.25.
            var valueSize = Maximum - Minimum;
            // An empty or inverted range leaves the previous scale in place.
            if (valueSize <= 0)
            {
                return;
            }

            // A Value above Maximum keeps the last drawn scale.
            if (Value - Minimum > valueSize)
            {
                return; // 如果值超出范围，则不更新
            }

            ScaleTransform.ScaleX = (Value - Minimum) / valueSize;


            // The 0.03 floor keeps a sliver visible and the divisor below non-zero. Value 1 of 100
            // gives 0.01, which is raised to 0.03.
            if(ScaleTransform.ScaleX <= 0.03)
            {
                ScaleTransform.ScaleX = 0.03;
            }


            var bck=BackgroundCornerRadius.TopLeft;

            // The render transform squeezes horizontal radii by ScaleX, so the radius is divided
            // to compensate. TopLeft 6 at ScaleX 0.5 gives 12, which draws about 6 wide. Only
            // TopLeft is used, and it is applied as a uniform radius.
            var fordblValue = ScaleTransform.ScaleX > 0 ? bck / ScaleTransform.ScaleX : bck;

            ForegroundCornerRadius = new CornerRadius(fordblValue);

        }

        #endregion 私有方法。
    }
}
