using System.Windows;

namespace WindowsBackUp.Behaviors
{
    public class ButtonCouserIsHandBehavior
    {
        /// <summary>
        /// Only stores the flag, inherited down the element tree; this class attaches no handler
        /// and never changes the cursor itself.
        /// </summary>
        public static readonly DependencyProperty CursorIsHandProperty = DependencyProperty.RegisterAttached(ExecutionGuard.aup(249321942),
            typeof(bool),
            typeof(ButtonCouserIsHandBehavior),
            new FrameworkPropertyMetadata(false,
            FrameworkPropertyMetadataOptions.AffectsRender |
            FrameworkPropertyMetadataOptions.Inherits));

        [AttachedPropertyBrowsableForType(typeof(FrameworkElement))]
        public static bool GetCursorIsHand(DependencyObject obj)
        {
            return (bool)obj.GetValue(CursorIsHandProperty);
        }

        public static void SetCursorIsHand(DependencyObject obj, bool value)
        {
            obj.SetValue(CursorIsHandProperty, value);
        }
    }
}
