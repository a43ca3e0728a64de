/*
 * Gives a window handlers for the standard close, minimize and maximize commands, so custom
 * title-bar buttons that raise those commands act on the window hosting them. The bindings sit on
 * the window itself, so each handler receives that window as sender.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using TS.MvvmLight.Interactivity;

namespace WindowsBackUp.Views
{
    public sealed class WindowChromeBehavior : Behavior<Window>
    {
        private CommandBinding closeBinding, minimizeBinding, maximizeBinding;

        protected override void OnAttached()
        {
            // Commands raised by elements inside the window route up to these bindings.
            closeBinding = new CommandBinding(SystemCommands.CloseWindowCommand, new ExecutedRoutedEventHandler(OnCloseWindow));
            this.AssociatedObject.CommandBindings.Add(closeBinding);
            minimizeBinding = new
                    CommandBinding(SystemCommands.MinimizeWindowCommand, new
                        ExecutedRoutedEventHandler(OnMinimizeWindow));
            this
                .AssociatedObject.CommandBindings.Add(minimizeBinding);
            maximizeBinding = new CommandBinding(SystemCommands
                    .MaximizeWindowCommand, new ExecutedRoutedEventHandler(OnMaximizeWindow));
            this
                .AssociatedObject.CommandBindings.Add(maximizeBinding);
        }

        protected override void OnDetaching()
        {
            this.AssociatedObject.CommandBindings.Remove(closeBinding);
            this.AssociatedObject.CommandBindings.Remove(minimizeBinding);
            this
                .AssociatedObject.CommandBindings.Remove(maximizeBinding);
        }

        static void OnCloseWindow(object sender, ExecutedRoutedEventArgs e)
        {
            var window = sender as Window;
            SystemCommands.CloseWindow(window);
        }
        static void OnMinimizeWindow(object sender, ExecutedRoutedEventArgs e)
        {
            SystemCommands.MinimizeWindow(sender as Window);
        }
        static void OnMaximizeWindow(object sender, ExecutedRoutedEventArgs e)
        {
            // One command toggles: a maximized window is restored and any other state is
            // maximized, so a single button serves both.
            if ((sender as Window).WindowState == WindowState.Maximized)
            {
                SystemCommands.RestoreWindow(sender as Window);
                return;
            }

            SystemCommands.MaximizeWindow(sender as Window);
        }
    }
}
