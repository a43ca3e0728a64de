using System.Windows;
using System.Windows.Input;
using TS.MvvmLight.Interactivity;

namespace WindowsBackUp.Views
{
    /// <summary>
    /// Marks every key press and release handled at the preview stage. No key reaches the element
    /// or its children.
    /// </summary>
    public sealed class KeyHandledBehavior : Behavior<FrameworkElement>
    {
        protected override void OnAttached()
        {
            // Removing the handlers first keeps a repeated attach from subscribing twice.
            AssociatedObject.PreviewKeyDown -= OnPreviewKeyDown;
            AssociatedObject.PreviewKeyUp -= OnPreviewKeyUp;
            AssociatedObject.PreviewKeyDown += OnPreviewKeyDown;
            AssociatedObject.PreviewKeyUp += OnPreviewKeyUp;
        }

        protected override void OnDetaching()
        {
            AssociatedObject.PreviewKeyDown -= OnPreviewKeyDown;
            AssociatedObject.PreviewKeyUp -= OnPreviewKeyUp;
        }

        private void OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            e.Handled = true;
        }

        private void OnPreviewKeyUp(object sender, KeyEventArgs e)
        {
            e.Handled = true;
        }
    }
}
