/*
 * Three attached behaviours for controls that share the Command and CommandParameter properties.
 * DisableDoubleClick swallows the preview double-click so that no ordinary handler sees it.
 * EnableDoubleClick runs Command on MouseDoubleClick. DisableToggleDoubleClick applies to a
 * ToggleButton: it flips IsChecked itself on each mouse-down, runs the same Command and swallows
 * double-clicks. Each flag's change callback adds or removes the static handlers, so a behaviour
 * is active only while its flag is true.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace WindowsBackUp.Behaviors
{
    //禁止双击事件
    public static class ControlDoubleClickBehavior
    {
        /// <summary>
        /// Defaults to false; becoming true attaches the blocking handler and becoming false
        /// removes it.
        /// </summary>
        public static readonly DependencyProperty DisableDoubleClickProperty =
            DependencyProperty.RegisterAttached("DisableDoubleClick", typeof(bool), typeof(ControlDoubleClickBehavior), new PropertyMetadata(false, DisableDoubleClickChanged));

        public static readonly DependencyProperty EnableDoubleClickProperty =
        DependencyProperty.RegisterAttached("EnableDoubleClick", typeof(bool), typeof(ControlDoubleClickBehavior), new PropertyMetadata(false, EnableDoubleClickChanged));
        /// <summary>
        /// Command and CommandParameter serve both the EnableDoubleClick path and the
        /// DisableToggleDoubleClick path, so a control that sets both flags runs the same command
        /// from either.
        /// </summary>
        public static readonly DependencyProperty CommandProperty =
            DependencyProperty.RegisterAttached("Command", typeof(ICommand), typeof(ControlDoubleClickBehavior), new PropertyMetadata(null));
        public static readonly DependencyProperty CommandParameterProperty =
            DependencyProperty.RegisterAttached("CommandParameter", typeof(object), typeof(ControlDoubleClickBehavior), new PropertyMetadata((object)null));


        public static readonly DependencyProperty DisableToggleDoubleClickProperty =
            DependencyProperty.RegisterAttached("DisableToggleDoubleClick", typeof(bool), typeof(ControlDoubleClickBehavior), new PropertyMetadata(false, OndDisableToggleDoubleClickChanged));



        #region DisableDobuleClickEvent

        public static bool GetDisableDoubleClick(DependencyObject obj)
        {
            return (bool)obj.GetValue(DisableDoubleClickProperty);
        }

        public static void SetDisableDoubleClick(DependencyObject obj, bool value)
        {
            obj.SetValue(DisableDoubleClickProperty, value);
        }

        /// <summary>
        /// Only Control targets qualify, since PreviewMouseDoubleClick is defined on Control; other
        /// elements are ignored.
        /// </summary>
        private static void DisableDoubleClickChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Control control = d as Control;
            if (control == null)
            {
                return;
            }

            if ((bool)e.NewValue)
            {
                // Unsubscribing first keeps a single copy of the handler attached.
                control.PreviewMouseDoubleClick -= Control_PreviewMouseDoubleClick;
                control.PreviewMouseDoubleClick += Control_PreviewMouseDoubleClick;
            }
            else
            {
                control.PreviewMouseDoubleClick -= Control_PreviewMouseDoubleClick;
            }
        }

        /// <summary>
        /// Marking the tunnelling event handled hides the double-click from every handler not
        /// registered for handled events, including those on child elements.
        /// </summary>
        static void Control_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
        }
        #endregion
        


        #region Command(ToggleType)
        public static bool GetEnableDoubleClick(DependencyObject obj)
        {
            return (Boolean)obj.GetValue(EnableDoubleClickProperty);
        }
        public static void SetEnableDoubleClick(DependencyObject obj, bool value)
        {
            obj.SetValue(EnableDoubleClickProperty, value);
        }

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

        /// <summary>
        /// Works like the blocking callback, but it hooks the bubbling MouseDoubleClick, so the
        /// event first passes through the element's children.
        /// </summary>
        private static void EnableDoubleClickChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Control control = d as Control;
            if (control == null)
            {
                return;
            }

            if ((bool)e.NewValue)
            {
                control.MouseDoubleClick -= Control_MouseDoubleClick;
                control.MouseDoubleClick += Control_MouseDoubleClick;
            }
            else
            {
                control.MouseDoubleClick -= Control_MouseDoubleClick;
            }
        }

        /// <summary>
        /// A single static handler serves all controls, and the sender tells which control's
        /// Command to read.
        /// </summary>
        static void Control_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            Control control = sender as Control;
            if (control == null)
            {
                return;
            }

            var cmd = GetCommand(control);
            cmd?.Execute(GetCommandParameter(control));
            // Handled is set even when no command is bound, so while the flag is on, the
            // double-click never bubbles past this control.
            e.Handled = true;
        }
        #endregion
        


        #region DisableToggleDoubleClick

        public static bool GetDisableToggleDoubleClick(DependencyObject obj)
        {
            return (Boolean)obj.GetValue(DisableToggleDoubleClickProperty);
        }
        public static void SetDisableToggleDoubleClick(DependencyObject obj, bool value)
        {
            obj.SetValue(DisableToggleDoubleClickProperty, value);
        }

        /// <summary>
        /// Only ToggleButton targets qualify, and the press handler and the double-click blocker
        /// are attached and removed as a pair.
        /// </summary>
        private static void OndDisableToggleDoubleClickChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ToggleButton control = d as ToggleButton;
            if (control == null)
            {
                return;
            }

            if ((bool)e.NewValue)
            {
                // A new MouseButtonEventHandler for the same static method compares equal to an
                // earlier one, so these removals detach prior subscriptions before re-adding.
                control.PreviewMouseDown -= new MouseButtonEventHandler(Control_PreviewMouseDown);
                control.PreviewMouseDoubleClick -= new MouseButtonEventHandler(Control_PreviewMouseDoubleClick);
                control.PreviewMouseDown += new MouseButtonEventHandler(Control_PreviewMouseDown);
                control.PreviewMouseDoubleClick += new MouseButtonEventHandler(Control_PreviewMouseDoubleClick);
            }
            else
            {
                control.PreviewMouseDown -= Control_PreviewMouseDown;
                control.PreviewMouseDoubleClick -= Control_PreviewMouseDoubleClick;
            }
        }

        /// <summary>
        /// Runs on PreviewMouseDown, which is raised for any mouse button. It toggles the state
        /// itself instead of leaving that to the ToggleButton's click handling.
        /// </summary>
        static void Control_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            var tb = sender as ToggleButton;
            if (tb == null || e.ChangedButton != MouseButton.Left)
            {
                return;
            }

            // Worked example: true becomes false, false becomes true, and null (indeterminate)
            // stays null.
            tb.IsChecked = tb.IsChecked == null ? (bool?)null : !tb.IsChecked.GetValueOrDefault();

            var cmd = GetCommand(tb);
            // The command runs after IsChecked has changed, so it observes the new state.
            cmd?.Execute(GetCommandParameter(tb));
            // Handling the preview press keeps the ToggleButton's own mouse-down processing from
            // also toggling, so the state changes once per press.
            e.Handled = true;
        }
        #endregion
    }
}
