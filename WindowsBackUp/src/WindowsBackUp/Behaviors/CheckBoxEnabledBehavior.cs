using System.Windows;

namespace WindowsBackUp.Behaviors
{
    public class CheckBoxEnabledBehavior
    {
        /// <summary>
        /// Only stores the flag, inherited down the element tree with default false; nothing here
        /// changes IsEnabled.
        /// </summary>
        public static readonly DependencyProperty IsEnabledUIProperty = DependencyProperty.RegisterAttached(ExecutionGuard.aup(249321923),
            typeof(bool),
            typeof(CheckBoxEnabledBehavior),
            new FrameworkPropertyMetadata(false,
                FrameworkPropertyMetadataOptions.AffectsRender |
                FrameworkPropertyMetadataOptions.Inherits));

        [AttachedPropertyBrowsableForType(typeof(FrameworkElement))]
        public static bool GetIsEnabledUI(UIElement element)
        {
            return (bool)element.GetValue(IsEnabledUIProperty);
        }

        public static void SetIsEnabledUI(UIElement element, bool value)
        {
            element.SetValue(IsEnabledUIProperty, value);
        }
    }
}
