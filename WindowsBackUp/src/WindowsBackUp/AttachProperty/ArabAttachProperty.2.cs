using System.ComponentModel;
using System.Windows;

namespace WindowsBackUp.AttachProperty
{
    /// <summary>
    /// 附加属性 是否为阿拉伯语言和地区 靠右显示
    /// </summary>
    public static class ArabAttachProperty
    {
        /// <summary>
        /// Plain static flag shared by every element. Changing it does not update elements whose
        /// AttachArab was already set.
        /// </summary>
        private static bool _isArab = false;
        public static readonly DependencyProperty AttachArabProperty =
                DependencyProperty.RegisterAttached(ExecutionGuard.aup(249321785), typeof(bool), typeof(ArabAttachProperty),
                new PropertyMetadata(false, new PropertyChangedCallback(ArabAttachPropertyChange)));

        public static bool IsArab { get => _isArab; set => _isArab = value; }

        public static bool GetAttachArab(DependencyObject obj)
        {
            return (bool)obj.GetValue(AttachArabProperty);
        }

        public static void SetAttachArab(DependencyObject obj, bool value)
        {
            obj.SetValue(AttachArabProperty, value);
        }
        /// <summary>
        /// 设置控件的RightToLeft
        /// </summary>
        private static void ArabAttachPropertyChange(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // In the designer the flow direction is left untouched.
            if ( DesignerProperties . GetIsInDesignMode ( d ) )
                return;
            // Only a change to true sets FlowDirection, and it sets RightToLeft only when IsArab
            // is true. Setting false leaves the current direction unchanged.
            if ((bool)e.NewValue)
            {
                //阿拉伯的表示方式 从右到左
                ( (FrameworkElement)d ).FlowDirection = IsArab ? FlowDirection . RightToLeft : FlowDirection .LeftToRight;
            }
        }

    }
}
