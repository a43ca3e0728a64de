using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace WindowsBackUp.Behaviors
{
    /// <summary>
    /// Setting EnableClick to true on a ButtonBase runs ClickCommand with CommandParameter on every
    /// Click. Other element types are ignored.
    /// </summary>
    public static class ButtonBaseClickBehavior
    {
        public static readonly DependencyProperty EnableClickProperty =
            DependencyProperty.RegisterAttached(ExecutionGuard.aup(249321746), typeof(bool), typeof(ButtonBaseClickBehavior),
                new PropertyMetadata(false, new PropertyChangedCallback(ButtonBaseClickChanged)));

        public static readonly DependencyProperty ClickCommandProperty =
            DependencyProperty.RegisterAttached(ExecutionGuard.aup(249321728), typeof(ICommand), typeof(ButtonBaseClickBehavior),
                                                new PropertyMetadata(null));

        public static readonly DependencyProperty CommandParameterProperty =
            DependencyProperty.RegisterAttached(ExecutionGuard.aup(249321965), typeof(object), typeof(ButtonBaseClickBehavior),
                                                new PropertyMetadata(null));

        public static bool GetEnableClick(DependencyObject obj)
        {
            return (bool)obj.GetValue(EnableClickProperty);
        }

        public static void SetEnableClick(DependencyObject obj, bool value)
        {
            obj.SetValue(EnableClickProperty, value);
        }

        public static ICommand GetClickCommand(DependencyObject obj)
        {
            return (ICommand)obj.GetValue(ClickCommandProperty);
        }

        public static void SetClickCommand(DependencyObject obj, ICommand value)
        {
            obj.SetValue(ClickCommandProperty, value);
        }

        public static object GetCommandParameter(DependencyObject obj)
        {
            return obj.GetValue(CommandParameterProperty);
        }

        public static void SetCommandParameter(DependencyObject obj, object value)
        {
            obj.SetValue(CommandParameterProperty, value);
        }

        private static void ButtonBaseClickChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ButtonBase buttonBase = d as ButtonBase;
            if (buttonBase == null)
                return;
            if ((bool)e.NewValue)
            {
                // Removing before adding keeps at most one handler on the button, so the command
                // runs once per click.
                buttonBase.Click -= ButtonBase_Click;
                buttonBase.Click += ButtonBase_Click;
            }
            else
                buttonBase.Click -= ButtonBase_Click;
        }

        private static void ButtonBase_Click(object sender, RoutedEventArgs e)
        {
            ButtonBase buttonBase = sender as ButtonBase;
            if (buttonBase == null)
                return;
            var command = GetClickCommand(buttonBase);
            // With no command the click is not marked handled and keeps bubbling to parent
            // handlers.
            if (command == null)
                return;
            command.Execute(GetCommandParameter(buttonBase));
            //禁止事件执行冒泡机制
            e.Handled = true;
        }
    }
}
