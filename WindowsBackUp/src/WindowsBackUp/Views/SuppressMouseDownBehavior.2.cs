namespace WindowsBackUp.Views
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    /// <summary>
    /// Marks every mouse press handled in the tunnelling phase, so the element and its children get
    /// no MouseDown from any button. Handlers registered for handled events still run.
    /// </summary>
    public sealed class SuppressMouseDownBehavior : TS.MvvmLight.Interactivity.Behavior<FrameworkElement>
    {
        protected override void OnAttached()
        {
            base.OnAttached();
            base.AssociatedObject.PreviewMouseDown += new MouseButtonEventHandler(OnPreviewMouseDown);
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            // A new delegate over the same target and method compares equal, so this removes the
            // handler added in OnAttached.
            base.AssociatedObject.PreviewMouseDown -= new MouseButtonEventHandler(OnPreviewMouseDown);
        }

        private void OnPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
        }
    }
}
