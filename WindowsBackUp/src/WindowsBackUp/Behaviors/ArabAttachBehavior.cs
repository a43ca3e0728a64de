/*
 * Sets the flow direction of an element from Localizer.LanguageEvents.IsArab when its AttachArab
 * flag becomes true.
 */
using System.ComponentModel;
using System.Windows;
using WindowsBackUp.Views;

namespace WindowsBackUp.Behaviors
{
    public static class ArabAttachBehavior
    {
        /// <summary>
        /// This is registered under the same name as the flag in ArabAttachProperty but with a
        /// different owner type, so the two are separate properties.
        /// </summary>
        public static readonly DependencyProperty AttachArabProperty =
            DependencyProperty.RegisterAttached("AttachArab", typeof(bool), typeof(ArabAttachBehavior),
                new PropertyMetadata(false, AttachArabChanged));

        public static bool GetAttachArab(DependencyObject obj)
        {
            return (bool)obj.GetValue(AttachArabProperty);
        }

        public static void SetAttachArab(DependencyObject obj, bool value)
        {
            obj.SetValue(AttachArabProperty, value);
        }

        private static void AttachArabChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (DesignerProperties.GetIsInDesignMode(d)) return;
            // A false value changes nothing, and the language flag is read only at this moment.
            if ((bool)e.NewValue)
            {
                ((FrameworkElement)d).FlowDirection = Localizer.LanguageEvents.IsArab ? FlowDirection.RightToLeft : FlowDirection.LeftToRight;
            }
        }
    }
}
