/*
 * Hooks mouse movement on the attached element and, only while the left button is held, queues
 * HandleLeftButtonMove on the dispatcher at Input priority instead of running it inside the event.
 */
using System.Windows;
using System.Windows.Input;
using TS.MvvmLight.Interactivity;

namespace WindowsBackUp.Views
{
    public sealed partial class MouseMoveBehavior : Behavior<FrameworkElement>
    {
        /// <summary>
        ///     <see cref="Behavior.OnAttached" />
        /// </summary>
        protected override void OnAttached()
        {
            AssociatedObject.MouseMove += OnMouseMove;
        }


        /// <summary>
        ///     <see cref="Behavior.OnDetaching" />
        /// </summary>
        protected override void OnDetaching()
        {
            // Removes the handler added in OnAttached so that a detached element keeps no
            // reference to this behavior.
            AssociatedObject.MouseMove -= OnMouseMove;
        }

        private void OnMouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                // BeginInvoke returns at once, so the drag handling runs after this MouseMove
                // event has finished.
                System.Windows.Threading.Dispatcher.CurrentDispatcher.BeginInvoke(
                    System.Windows.Threading.DispatcherPriority.Input,
                    new System.Action(() => HandleLeftButtonMove(e)));
            }
        }

        /// <summary>
        /// Drags the application's main window, as DragBehavior does.
        /// </summary>
        private void HandleLeftButtonMove(MouseEventArgs e)
        {
            Window wnd = Application.Current.MainWindow;
            wnd.DragMove();
        }
    }
}
