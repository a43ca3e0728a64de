/*
 * Marks every key press and release on the element handled during the preview pass, so ordinary
 * KeyDown and KeyUp handlers on it and below it do not fire.
 */
namespace WindowsBackUp.Views
{
    using TS.MvvmLight.Interactivity;
    using Windows = System.Windows;
    using Gestures = System.Windows.Input;

    public sealed class SuppressKeysBehavior : TS.MvvmLight.Interactivity.Behavior<Windows.FrameworkElement>
    {
        protected override void OnAttached()
        {
            // Removing first keeps a second attach from doubling the handlers.
            AssociatedObject.PreviewKeyDown -= OnPreviewKeyDown;
            AssociatedObject.PreviewKeyUp -= OnPreviewKeyUp;

            AssociatedObject.PreviewKeyDown += OnPreviewKeyDown;
            AssociatedObject.PreviewKeyUp += OnPreviewKeyUp;
        }

        protected override void OnDetaching()
        {
            // Detaching lets key input reach the element again.
            AssociatedObject.PreviewKeyDown -= OnPreviewKeyDown;
            AssociatedObject.PreviewKeyUp -= OnPreviewKeyUp;
        }

        private void OnPreviewKeyDown(object sender, Gestures::KeyEventArgs e)
        {
            e.Handled = true;
        }

        private void OnPreviewKeyUp(object sender, Gestures::KeyEventArgs e)
        {
            e.Handled = true;
        }
    }
}
