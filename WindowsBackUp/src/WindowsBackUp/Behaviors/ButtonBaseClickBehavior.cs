/*
 * Attached properties that let XAML wire a ButtonBase's Click to an ICommand, plus two flag
 * properties. Setting EnableClick to true subscribes one shared static Click handler. That handler
 * reads ClickCommand and CommandParameter from the clicked button each time a click arrives, so
 * either can be rebound later without resubscribing. The other two classes only register
 * inheritable bool properties with render-affecting metadata and expose their accessors.
 */
using System;
using System.Windows.Input;
using System.Windows.Controls.Primitives;
using System.Windows;
using System.Windows.Controls;

namespace WindowsBackUp.Behaviors
{
    /// <summary>
    /// 实现Button点击命令绑定
    /// </summary>
    public static class ButtonBaseClickBehavior
    {
        /// <summary>
        /// EnableClick defaults to false, and its change callback is what attaches or detaches the
        /// Click handler, so the command properties do nothing until this flag is set.
        /// </summary>
        public static readonly DependencyProperty EnableClickProperty = DependencyProperty.RegisterAttached("EnableClick", typeof(bool), typeof(ButtonBaseClickBehavior), new PropertyMetadata(false, OnEnableClickChanged));
        /// <summary>
        /// ClickCommand and CommandParameter have no change callbacks; their current values are
        /// read at click time.
        /// </summary>
        public static readonly DependencyProperty ClickCommandProperty = DependencyProperty.RegisterAttached("ClickCommand", typeof(ICommand), typeof(ButtonBaseClickBehavior), new PropertyMetadata(null));
        public static readonly DependencyProperty CommandParameterProperty = DependencyProperty.RegisterAttached("CommandParameter", typeof(object), typeof(ButtonBaseClickBehavior), new PropertyMetadata((object)null));

        #region GetterAndSetter
        public static bool GetEnableClick(DependencyObject obj)
        {
            return (Boolean)obj.GetValue(EnableClickProperty);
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
        #endregion

        /// <summary>
        /// Only ButtonBase targets are handled; on any other element the flag is stored but has no
        /// effect.
        /// </summary>
        private static void OnEnableClickChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ButtonBase button = d as ButtonBase;
            if (button == null)
            {
                return;
            }

            if ((bool)e.NewValue)
            {
                // Removing before adding keeps at most one copy of the static handler on the
                // button, because WPF events accept the same delegate more than once.
                button.Click -= Button_Click;
                button.Click += Button_Click;
            }
            else
            {
                button.Click -= Button_Click;
            }
        }

        /// <summary>
        /// One static handler serves every button, and the sender identifies whose attached values
        /// to read.
        /// </summary>
        static void Button_Click(object sender, RoutedEventArgs e)
        {
            ButtonBase button = sender as ButtonBase;
            if (button != null)
            {
                var cmd = GetClickCommand(button);
                // With no command bound, the click is left unhandled and keeps routing to other
                // Click handlers.
                if (cmd == null)
                {
                    return;
                }
                cmd.Execute(GetCommandParameter(button));
                // Handled is set only after a command ran, so ancestors listening for Click do not
                // also respond to it.
                e.Handled = true;
            }
        }

    }
    public class ButtonCouserIsHandBehavior
    {
        /// <summary>
        /// CursorIsHand is inherited by descendants and marked AffectsRender; it has no change
        /// callback, so this class only stores the value.
        /// </summary>
        public static readonly DependencyProperty CursorIsHandProperty =
            DependencyProperty.RegisterAttached("CursorIsHand", typeof(bool), typeof(ButtonCouserIsHandBehavior),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.Inherits));

        [AttachedPropertyBrowsableForType(typeof(FrameworkElement))]
        public static bool GetCursorIsHand(DependencyObject obj)
        {
            return (bool)obj.GetValue(CursorIsHandProperty);
        }

        public static void SetCursorIsHand(DependencyObject obj, bool value)
        {
            obj.SetValue(CursorIsHandProperty, value);
        }
    }
    public class CheckBoxEnabledBehavior
    {
        public static readonly DependencyProperty IsEnabledUIProperty =
            DependencyProperty.RegisterAttached("IsEnabledUI", typeof(bool), typeof(CheckBoxEnabledBehavior),new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.Inherits));

        /// <summary>
        /// Unlike the other accessors in this file, these take UIElement, so they cannot be called
        /// with a plain DependencyObject.
        /// </summary>
        [AttachedPropertyBrowsableForType(typeof(FrameworkElement))]
        public static bool GetIsEnabledUI(UIElement element)
        {
            return (bool)element.GetValue(IsEnabledUIProperty);
        }

        public static void SetIsEnabledUI(UIElement element, bool value)
        {
            element.SetValue(IsEnabledUIProperty, value);
        }
    }
}
