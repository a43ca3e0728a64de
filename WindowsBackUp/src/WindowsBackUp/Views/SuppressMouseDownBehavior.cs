/*
 * Once attached, this marks every tunnelling PreviewMouseDown on the element as handled, so the
 * paired bubbling MouseDown counts as handled too, and ordinary handlers below and after it never
 * see the press.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using TS.MvvmLight.Interactivity;

namespace WindowsBackUp.Views
{
    public sealed class SuppressMouseDownBehavior : Behavior<FrameworkElement>
    {
        protected override void OnAttached()
        {
            base.OnAttached();
            this.AssociatedObject.PreviewMouseDown += OnPreviewMouseDown;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            this.AssociatedObject.PreviewMouseDown -= OnPreviewMouseDown;
        }

        void OnPreviewMouseDown(object s, MouseButtonEventArgs e)
        {
            e.Handled = true;
        }
    }
}
