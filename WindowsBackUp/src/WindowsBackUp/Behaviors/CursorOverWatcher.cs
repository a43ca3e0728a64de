using System;
using System.Windows;
using System.Windows.Threading;

namespace WindowsBackUp.Behaviors
{
    /// <summary>
    /// Polls whether the mouse cursor is over an element, also while another program drags
    /// files over it (when WPF gets no mouse events), and reports each change of that state.
    /// </summary>
    public sealed class CursorOverWatcher : IDisposable
    {
        private readonly FrameworkElement element;
        private readonly Action<bool> stateChanged;
        private readonly DispatcherTimer timer;
        private bool isOver;

        public CursorOverWatcher(FrameworkElement element, Action<bool> stateChanged)
        {
            this.element = element;
            this.stateChanged = stateChanged;
            timer = new DispatcherTimer(DispatcherPriority.Input, element.Dispatcher)
            {
                Interval = TimeSpan.FromMilliseconds(100),
            };
            timer.Tick += OnTick;
            timer.Start();
        }

        public void Dispose()
        {
            timer.Stop();
            timer.Tick -= OnTick;
        }

        private void OnTick(object sender, EventArgs e)
        {
            bool over = IsCursorOver();
            if (over != isOver)
            {
                isOver = over;
                stateChanged?.Invoke(over);
            }
        }

        private bool IsCursorOver()
        {
            if (!element.IsVisible || PresentationSource.FromVisual(element) == null)
            {
                return false;
            }
            System.Drawing.Point cursor = System.Windows.Forms.Cursor.Position;
            Point topLeft = element.PointToScreen(new Point(0, 0));
            Point bottomRight = element.PointToScreen(new Point(element.ActualWidth, element.ActualHeight));
            return cursor.X >= topLeft.X && cursor.X < bottomRight.X && cursor.Y >= topLeft.Y && cursor.Y < bottomRight.Y;
        }
    }
}
