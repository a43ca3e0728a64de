using System.Windows;
using System.Windows.Input;
using System.Windows.Interactivity;
using System.Windows.Threading;

namespace WindowsBackUp.Views
{
    /// <summary>
    /// 鼠标移动让 window 可以拖
    /// </summary>
    public sealed class DragBehavior : TS.MvvmLight.Interactivity.Behavior<FrameworkElement>
    {
        protected override void OnAttached()
        {
            this.AssociatedObject.MouseMove += OnMove;
        }

        protected override void OnDetaching()
        {
            this.AssociatedObject.MouseMove -= OnMove;
        }

        /// <summary>
        /// DragMove requires the left button held, so only moves with it pressed start a drag.
        /// </summary>
        private void OnMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                // Queued at Input priority so the drag starts after this mouse event finishes; it
                // always moves the application's main window.
                Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Input,
                    new System.Action(delegate
                    {
                        Window wnd = Application.Current.MainWindow;
                        wnd.DragMove();
                    }));
            }
        }
    }
}
