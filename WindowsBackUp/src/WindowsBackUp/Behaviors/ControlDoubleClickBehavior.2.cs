using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace WindowsBackUp.Behaviors
{
    /// <summary>
    /// Attached properties that block double-clicks, run a command on double-click, or turn a
    /// ToggleButton's presses into a toggle plus command. The shared Command and CommandParameter
    /// are read by both the double-click and toggle parts.
    /// </summary>
    public static class ControlDoubleClickBehavior
    {
        #region Disable 控件双击触发效果

        /// <summary>
        /// 禁用双击的DependencyProperty
        /// </summary>
        public static readonly DependencyProperty DisableDoubleClickProperty =
            DependencyProperty.RegisterAttached(ExecutionGuard.aup(249321905), typeof(bool), typeof(ControlDoubleClickBehavior),
                                                new PropertyMetadata(false, new PropertyChangedCallback(DisableControlDoubleClickChange)));

        /// <summary>
        /// 启用双击的DependencyProperty
        /// </summary>
        public static readonly DependencyProperty EnableDoubleClickProperty =
            DependencyProperty.RegisterAttached(ExecutionGuard.aup(249321880), typeof(bool), typeof(ControlDoubleClickBehavior),
                                                new PropertyMetadata(false, new PropertyChangedCallback(EnableControlDoubleClickChange)));

        public static bool GetDisableDoubleClick(DependencyObject obj)
        {
            return (bool)obj.GetValue(DisableDoubleClickProperty);
        }

        public static void SetDisableDoubleClick(DependencyObject obj, bool value)
        {
            obj.SetValue(DisableDoubleClickProperty, value);
        }

        /// <summary>
        /// Marks PreviewMouseDoubleClick handled on the tunnelling pass, so normally registered
        /// MouseDoubleClick handlers do not run. That includes the EnableDoubleClick handler, so
        /// blocking wins when both are set.
        /// </summary>
        private static void DisableControlDoubleClickChange(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {

            Control controlTemp = d as Control;
            if (controlTemp == null)
                return;
            if ((bool)e.NewValue)
            {
                // Removing before adding keeps at most one handler attached.
                controlTemp.PreviewMouseDoubleClick -= DisableControlDoubleClick;
                controlTemp.PreviewMouseDoubleClick += DisableControlDoubleClick;
            }
            else
                controlTemp.PreviewMouseDoubleClick -= DisableControlDoubleClick;
        }

        /// <summary>
        /// Also attached by DisableToggleDoubleClick.
        /// </summary>
        private static void DisableControlDoubleClick(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
        }

        public static bool GetEnableDoubleClick(DependencyObject obj)
        {
            return (bool)obj.GetValue(EnableDoubleClickProperty);
        }

        public static void SetEnableDoubleClick(DependencyObject obj, bool value)
        {
            obj.SetValue(EnableDoubleClickProperty, value);
        }

        public static readonly DependencyProperty CommandProperty =
            DependencyProperty.RegisterAttached(ExecutionGuard.aup(249321856), typeof(ICommand), typeof(ControlDoubleClickBehavior), new PropertyMetadata(null));

        /// <summary>
        /// One parameter serves both EnableDoubleClick and DisableToggleDoubleClick.
        /// </summary>
        public static readonly DependencyProperty CommandParameterProperty =
            DependencyProperty.RegisterAttached(ExecutionGuard.aup(249321965), typeof(object), typeof(ControlDoubleClickBehavior), new PropertyMetadata(null));

        public static ICommand GetCommand(DependencyObject obj)
        {
            return (ICommand)obj.GetValue(CommandProperty);
        }

        public static void SetCommand(DependencyObject obj, ICommand value)
        {
            obj.SetValue(CommandProperty, value);
        }

        public static object GetCommandParameter(DependencyObject obj)
        {
            return obj.GetValue(CommandParameterProperty);
        }

        public static void SetCommandParameter(DependencyObject obj, object value)
        {
            obj.SetValue(CommandParameterProperty, value);
        }

        private static void EnableControlDoubleClickChange(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Control controlTemp = d as Control;
            if (controlTemp == null)
                return;
            if ((bool)e.NewValue)
            {
                // Removing before adding keeps at most one handler attached.
                controlTemp.MouseDoubleClick -= EnableControlDoubleClick;
                controlTemp.MouseDoubleClick += EnableControlDoubleClick;
            }
            else
                controlTemp.MouseDoubleClick -= EnableControlDoubleClick;
        }

        private static void EnableControlDoubleClick(object sender, MouseButtonEventArgs e)
        {

            Control control = sender as Control;
            if (control == null)
                return;
            var command = GetCommand(control);
            // A missing command runs nothing, but the event is still marked handled below. This
            // differs from ButtonBaseClickBehavior, which leaves it unhandled.
            command?.Execute(GetCommandParameter(control));
            //禁止事件执行冒泡机制
            e.Handled = true;
        }


        #endregion Enable 控件双击触发效果

        #region toggelButton 双击改变选中状态

        /// <summary>
        /// 禁用ToggelButton双击改变IsChecked的DependencyProperty
        /// </summary>
        public static readonly DependencyProperty DisableToggleDoubleClickProperty =
            DependencyProperty.RegisterAttached(ExecutionGuard.aup(249322098), typeof(bool), typeof(ControlDoubleClickBehavior),
                                               new PropertyMetadata(false, new PropertyChangedCallback(DisableToggleDoubleClickChange)));

        public static bool GetDisableToggleDoubleClick(DependencyObject obj)
        {
            return (bool)obj.GetValue(DisableToggleDoubleClickProperty);
        }

        public static void SetDisableToggleDoubleClick(DependencyObject obj, bool value)
        {
            obj.SetValue(DisableToggleDoubleClickProperty, value);
        }

        /// <summary>
        /// Two handlers are attached to the ToggleButton: one on every mouse press and one that
        /// blocks the double-click event.
        /// </summary>
        private static void DisableToggleDoubleClickChange(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ToggleButton buttonTemp = d as ToggleButton;
            if (buttonTemp == null)
                return;
            if ((bool)e.NewValue)
            {
                buttonTemp.PreviewMouseDown -= DisableToggleDoubleClick;
                // Remove both before adding so a repeated attach cannot double up either handler.
                buttonTemp.PreviewMouseDoubleClick -= DisableControlDoubleClick;
                buttonTemp.PreviewMouseDown += DisableToggleDoubleClick;
                buttonTemp.PreviewMouseDoubleClick += DisableControlDoubleClick;
            }
            else
            {
                buttonTemp.PreviewMouseDown -= DisableToggleDoubleClick;
                buttonTemp.PreviewMouseDoubleClick -= DisableControlDoubleClick;
            }
        }

        /// <summary>
        /// Runs on PreviewMouseDown for any mouse button and marks it handled. Each press of a
        /// double-click therefore toggles once and runs the command once, so two presses flip
        /// IsChecked twice.
        /// </summary>
        private static void DisableToggleDoubleClick(object sender, MouseButtonEventArgs e)
        {
            ToggleButton button = sender as ToggleButton;
            if (button == null || e.ChangedButton != MouseButton.Left)
                return;
            bool? isChecked = button.IsChecked;
            // An indeterminate (null) state stays null. true becomes false and false becomes true.
            button.IsChecked = (isChecked == null) ? (bool?)null : (!(bool)isChecked);
            ICommand command = GetCommand(button);
            // Uses the same Command and CommandParameter attached properties as EnableDoubleClick.
            command?.Execute(GetCommandParameter(button));
            e.Handled = true;
        }

        #endregion toggelButton 双击改变选中状态
    }
}
