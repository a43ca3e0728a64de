using System.ComponentModel;
using System.Windows;
using static WindowsBackUp.Views.LanguageManager.ArabAttachProperty2;

namespace WindowsBackUp.Behaviors
{
    /// <summary>
    /// Same rule as ArabAttachProperty, but IsArab comes from ArabAttachProperty2. The owner type
    /// differs, so this is a separate property from ArabAttachProperty.AttachArabProperty.
    /// </summary>
    public static class ArabAttachBehavior
    {
        public static readonly DependencyProperty AttachArabProperty =
            DependencyProperty.RegisterAttached(ExecutionGuard.aup(249321785), typeof(bool), typeof(ArabAttachBehavior),
                new PropertyMetadata(false, new PropertyChangedCallback(ArabAttachPropertyChange)));

        public static bool GetAttachArab(DependencyObject obj)
        {
            return (bool)obj.GetValue(AttachArabProperty);
        }

        public static void SetAttachArab(DependencyObject obj, bool value)
        {
            obj.SetValue(AttachArabProperty, value);
        }

        private static void ArabAttachPropertyChange(DependencyObject a, DependencyPropertyChangedEventArgs e)
        {
            if (DesignerProperties.GetIsInDesignMode(a))
                return;
            // Only a change to true applies a direction. Setting false leaves FlowDirection as it
            // is.
            if ((bool)e.NewValue)
            {
                ((FrameworkElement)a).FlowDirection = IsArab ? FlowDirection.RightToLeft : FlowDirection.LeftToRight;

            }
        }
    }
}
