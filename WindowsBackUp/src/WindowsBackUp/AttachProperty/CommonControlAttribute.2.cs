using System.Windows;

namespace WindowsBackUp.AttachProperty
{
    public class CommonControlAttribute
    {
        #region BtnCornerRadius用作设置按钮模板Border圆角。
        /// <summary>
        /// Inherits lets a radius set on a container reach button templates inside it, and
        /// AffectsRender redraws on change. The default is zero on every corner.
        /// </summary>
        public static readonly DependencyProperty BtnCornerRadiusProperty = DependencyProperty.RegisterAttached(ExecutionGuard.aup(249321768),
            typeof(CornerRadius),
            typeof(CommonControlAttribute),
            new FrameworkPropertyMetadata(new CornerRadius(),
            FrameworkPropertyMetadataOptions.AffectsRender |
            FrameworkPropertyMetadataOptions.Inherits));
        //定义获取设置该属性的两个方法。
        [AttachedPropertyBrowsableForType(typeof(FrameworkElement))]
        public static CornerRadius GetBtnCornerRadius(DependencyObject obj)
        {
            return (CornerRadius)obj.GetValue(BtnCornerRadiusProperty);
        }
        public static void SetBtnCornerRadius(DependencyObject obj, CornerRadius value)
        {
            obj.SetValue(BtnCornerRadiusProperty, value);
        }
        #endregion
    }
}
