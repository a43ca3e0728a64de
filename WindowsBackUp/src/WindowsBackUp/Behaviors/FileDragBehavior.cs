/*
 * Lets an element accept files dropped onto its window by attaching a window-level hook while the
 * element is loaded. Turning IsEnabled on subscribes Loaded and Unloaded. Each load creates one
 * FileDragHook for the element's window handle and stores it in a private attached property. Each
 * unload, or turning the flag off, disposes the hook and clears it. The hook pairs a
 * WpfFileDragger bound to that handle with a CursorOverWatcher on the element, and Dispose
 * releases both.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace WindowsBackUp.Behaviors
{
    //给控件添加文件拖拽事件
    public static partial class FileDragBehavior
    {
        /// <summary>
        /// Defaults to false; its change callback drives the whole hook lifecycle.
        /// </summary>
        public static readonly DependencyProperty IsEnabledProperty =
            DependencyProperty.RegisterAttached("IsEnabled", typeof(bool), typeof(FileDragBehavior),new PropertyMetadata(false, IsEnabledChanged));

        /// <summary>
        /// DragStateCommand and DropCommand are registered without defaults or callbacks and only
        /// hold the bound commands.
        /// </summary>
        public static readonly DependencyProperty DragStateCommandProperty =
            DependencyProperty.RegisterAttached("DragStateCommand", typeof(ICommand), typeof(FileDragBehavior));

        public static readonly DependencyProperty DropCommandProperty =
            DependencyProperty.RegisterAttached("DropCommand", typeof(ICommand), typeof(FileDragBehavior));

        /// <summary>
        /// This property is private, so only this class stores or reads the per-element hook; a
        /// non-null value marks the element as already hooked.
        /// </summary>
        private static readonly DependencyProperty FileBehaviorAssociateProperty =
DependencyProperty.RegisterAttached("FileBehaviorAssociate", typeof(FileDragHook), typeof(FileDragBehavior));

        public static void SetIsEnabled(DependencyObject target, Boolean value)
        {
            target.SetValue(IsEnabledProperty, value);
        }

        /// <summary>
        /// 是否可拖动文件投放
        /// </summary>
        public static Boolean GetIsEnabled(DependencyObject target)
        {
            return (Boolean)target.GetValue(IsEnabledProperty);
        }

        public static void SetDragStateCommand(DependencyObject target, ICommand value)
        {
            target.SetValue(DragStateCommandProperty, value);
        }

        /// <summary>
        /// 是否可拖动文件
        /// </summary>
        public static ICommand GetDragStateCommand(DependencyObject target)
        {
            return (ICommand)target.GetValue(DragStateCommandProperty);
        }

        public static void SetDropCommand(DependencyObject target, ICommand value)
        {
            target.SetValue(DropCommandProperty, value);
        }

        /// <summary>
        /// 可投放的文件集合
        /// </summary>
        public static ICommand GetDropCommand(DependencyObject target)
        {
            return (ICommand)target.GetValue(DropCommandProperty);
        }

        /// <summary>
        /// Only FrameworkElement targets qualify, because the logic depends on Loaded, Unloaded and
        /// IsLoaded.
        /// </summary>
        private static void IsEnabledChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            FrameworkElement element = sender as FrameworkElement;
            if (element == null)
                return;

            if ((Boolean)e.NewValue)
            {
                element.Loaded += Element_Loaded;
                element.Unloaded += Element_Unloaded;

                // Loaded does not fire again for an element that is already loaded, so the hook is
                // made immediately; otherwise it waits for Loaded.
                if (element.IsLoaded)
                {
                    DoDrag(element);
                }
            }
            else
            {
                element.Loaded -= Element_Loaded;
                element.Unloaded -= Element_Unloaded;
                // Turning the flag off removes the hook right away, even while the element stays
                // loaded.
                UnHookDrag(element);
            }
        }
        private static void Element_Loaded(object sender, RoutedEventArgs e)
        {
            DoDrag((FrameworkElement)sender);
        }
        /// <summary>
        /// Unloading drops the hook, and a later Loaded builds a new one against whichever window
        /// then hosts the element.
        /// </summary>
        private static void Element_Unloaded(object sender, RoutedEventArgs e)
        {
            UnHookDrag((FrameworkElement)sender);
        }
        /// <summary>
        /// 挂钩窗体消息处理程序
        /// </summary>

        static void DoDrag(FrameworkElement element)
        {
            // This guard keeps one hook per element when several paths, such as the enable
            // callback and Loaded, both reach here.
            if (element.GetValue(FileBehaviorAssociateProperty) != null)
                return;
            // The element must sit in a Win32-hosted window; if it has no HwndSource, no hook is
            // made and the next Loaded tries again.
            var source = System.Windows.PresentationSource.FromVisual(element) as System.Windows.Interop.HwndSource;
            if (source is null)
            {
                return;
            }
            IntPtr hwnd = source.Handle;
            if (hwnd == IntPtr.Zero)
            {
                return;
            }
            // The hook is stored on the element so that UnHookDrag can find and dispose it, and so
            // the guard above sees it.
            FileDragHook associate = new FileDragHook(element, hwnd);
            element.SetValue(FileBehaviorAssociateProperty, associate);
            associate.SetHwnd();
        }
        /// <summary>
        /// 退钩窗体消息处理程序
        /// </summary>
        static void UnHookDrag(FrameworkElement element)
        {
            var associate = element.GetValue(FileBehaviorAssociateProperty) as FileDragHook;

            if (associate == null)
                return;

            // The hook is disposed before its slot is cleared; clearing lets a later DoDrag hook
            // the element again.
            associate.Dispose();
            element.ClearValue(FileBehaviorAssociateProperty);
        }

        /// <summary>
        /// 窗体挂钩处理
        /// </summary>
        private sealed partial class FileDragHook : IDisposable
        {
            /// <summary>
            /// The element, the dragger bound to the window handle and the watcher all live exactly
            /// as long as this hook.
            /// </summary>
            readonly FrameworkElement element;
            readonly TS.Common.WPFFileDrag.WpfFileDragger dragger;
            readonly CursorOverWatcher pollingDrag;
            /// <summary>
            /// The dragger gets the window handle before its DragDrop event is subscribed. The
            /// watcher is then built on the same element, with HandlePollingStateChanged as its
            /// callback.
            /// </summary>
            internal FileDragHook(FrameworkElement element, IntPtr hWnd)
            {
                this.element = element;
                TS.Common.WPFFileDrag.WpfFileDragger dragger = new TS.Common.WPFFileDrag.WpfFileDragger();
                dragger.Hwnd = hWnd;
                this.dragger = dragger;
                this.dragger.DragDrop += new EventHandler(Dragger_DragDrop);
                pollingDrag = new CursorOverWatcher(element, HandlePollingStateChanged);
            }

            /// <summary>
            /// Dispose releases what the constructor set up: the watcher is disposed, the DragDrop
            /// handler is detached (a fresh delegate for the same method matches), and RemoveHook
            /// is called on the dragger.
            /// </summary>
            internal void SetHwnd()
            {
                var source = PresentationSource.FromVisual(element) as System.Windows.Interop.HwndSource;
                if (source != null)
                {
                    dragger.Hwnd = source.Handle;
                }
            }

            private void Dragger_DragDrop(object sender, EventArgs e)
            {
                ICommand command = GetDropCommand(element);
                if (command != null && command.CanExecute(e))
                {
                    command.Execute(e);
                }
            }

            private void HandlePollingStateChanged(bool isOver)
            {
                ICommand command = GetDragStateCommand(element);
                if (command != null && command.CanExecute(isOver))
                {
                    command.Execute(isOver);
                }
            }

            public void Dispose()
            {
                this.pollingDrag.Dispose();
                this.dragger.DragDrop -= new EventHandler(Dragger_DragDrop);
                this.dragger.RemoveHook();
            }
        }
    }
}
