/*
 * Watches a window's message stream to track drive-letter changes and to set the maximised size
 * and position, and it swallows Alt+F4. WndProc runs on the UI thread. For a device-change message
 * whose code differs from the last stored status, it queues the event and sets eventSignal.
 * ProcessEvents runs on a long-running task and drains that queue one event per pass. UpdateDrives
 * turns the event's mask into drive letters, and when their readiness changed it posts
 * NotifyDrivesChanged to the UI thread. deviceStatus is shared by both threads through
 * Interlocked, and the worker clears it to None after each pass, so the same code can be queued
 * again.
 */
namespace WindowsBackUp.Views
{
    using Windows = System.Windows;
    using Gestures = System.Windows.Input;
    using IO = System.IO;
    using System.Text;
    using WindowsBackUp.Helper;
    using Threading = System.Threading;
    using TS.MvvmLight.Threading;
    using Concurrent = System.Collections.Concurrent;
    using WindowsBackUp.Models.Enums;
    using System.Runtime.ExceptionServices;

    using System;
    using System.Collections.Generic;
    using System.Runtime.InteropServices;
    using System.Windows.Interop;
    using System.Security;

    public sealed partial class DeviceMonitorBehavior : TS.MvvmLight.Interactivity.Behavior<Windows.Window>
    {
        /// <summary>
        /// Sequential layout with DeviceName stored inline as a fixed block of 255 characters.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        internal struct NativeDeviceInfo
        {
            public int Size;
            public int Flags;
            public int Kind;
            public Guid ClassGuid;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 255)]
            public string DeviceName;
        }

        /// <summary>
        /// Read straight from the message's lParam; the fourth int, DeviceId, is what UpdateDrives
        /// later treats as a bit mask of drive letters.
        /// </summary>
        internal struct DeviceBroadcastHeader
        {
            public int Size;
            public int DeviceType;
            public int Reserved;
            public int DeviceId;
            public short Flags;
        }

        /// <summary>
        /// EventCode is the second int, so it overlays DeviceBroadcastHeader.DeviceType in the same
        /// buffer.
        /// </summary>
        internal struct NotificationHeader
        {
            public int Size;
            public int EventCode;
            public int Reserved;
        }

        internal struct DeviceEvent
        {
            public DeviceStatus Status;
            public int DeviceId;
        }

        private sealed partial class PendingEventHolder
        {
            public DeviceEvent Event;

            internal void NotifyDrivesChanged()
            {
                TS.MvvmLight.Messaging.Messenger.Default.Send(Event.Status, MsgType.DeviceChanged);
            }
        }

        /// <summary>
        /// Filled on the UI thread and drained on the worker thread.
        /// </summary>
        private readonly Concurrent::ConcurrentQueue<DeviceEvent> pendingEvents = new Concurrent::ConcurrentQueue<DeviceEvent>();
        private readonly Threading::ManualResetEvent eventSignal = new Threading::ManualResetEvent(false);
        /// <summary>
        /// Maps each drive string seen so far to its last readiness; the worker thread alone
        /// touches it, and entries are never removed here.
        /// </summary>
        private readonly Dictionary<string, bool> driveStates = new Dictionary<string, bool>();
        /// <summary>
        /// A long so Interlocked.Read gives an atomic read; it starts at -1, so the first device
        /// message is compared against that value.
        /// </summary>
        private long deviceStatus = -1;

        public DeviceMonitorBehavior()
        {
        }

        /// <summary>获取设备状态</summary>
        /// <returns>设备状态</returns>
        public DeviceStatus Status()
        {
            return (DeviceStatus)(int)Threading::Interlocked.Read(ref deviceStatus);
        }

        /// <summary>设置设备状态</summary>
        /// <param name="status">设备状态</param>
        public void Status(DeviceStatus status)
        {
            Threading::Interlocked.Exchange(ref deviceStatus, (int)status);
        }

        /// <summary>创建线程循环接收USB设备插拔消息</summary>
        private void StartListening()
        {
            // LongRunning gives the endless ProcessEvents loop a thread of its own instead of
            // tying up a pool thread.
            Threading::Tasks.Task.Factory.StartNew(ProcessEvents, Threading::Tasks.TaskCreationOptions.LongRunning);
        }

        /// <summary>USB设备插拔处理程序</summary>
        /// <param name="unitMask"></param>
        /// <returns>True标识当前设备显示列表发生了改变</returns>
        private bool UpdateDrives(int unitMask)
        {
            string drive;
            var changed = false;
            // Walks the low 26 bits; mask 5 (binary 101) selects index 0 and index 2, that is, the
            // base letter and the letter two past it.
            for (byte index = 0; index < 26; index++)
            {
                if ((unitMask & 1) > 0)
                {
                    // The base letter is the first byte of the string from StringResources.eco,
                    // and index is added to it.
                    byte letter = (byte)(Encoding.ASCII.GetBytes(StringResources.eco(1380005489))[0] + index);
                    drive = Encoding.ASCII.GetString(new byte[] { letter });
                    bool isReady = false;
                    try
                    {
                        var driveInfo = new IO.DriveInfo(drive);
                        // A DriveInfo failure counts as not ready instead of stopping the loop.
                        isReady = driveInfo.IsReady;
                    }
                    catch
                    {
                    }

                    // A letter seen for the first time always counts as a change; a known letter
                    // counts only when its readiness flipped.
                    if (!driveStates.ContainsKey(drive))
                    {
                        driveStates.Add(drive, isReady);
                        changed = true;
                    }
                    else
                    {
                        if (driveStates[drive] != isReady)
                            changed = true;
                        driveStates[drive] = isReady;
                    }
                }

                // Shifts the next letter's bit into position 0.
                unitMask >>= 1;
            }

            return changed;
        }

        #region Win API

        protected override void OnAttached()
        {
            // 取消ALT+F4热键
            AssociatedObject.PreviewKeyDown -= OnPreviewKey;
            // Removing before adding keeps a repeated attach from subscribing twice.
            AssociatedObject.PreviewKeyUp -= OnPreviewKey;

            AssociatedObject.SourceInitialized -= OnSourceInitialized;
            AssociatedObject.PreviewKeyDown += OnPreviewKey;
            AssociatedObject.PreviewKeyUp += OnPreviewKey;

            // The window handle exists only from SourceInitialized onward, so the hook and the
            // worker start there.
            AssociatedObject.SourceInitialized += OnSourceInitialized;
        }

        /// <summary>取消ALT+F4快捷键</summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnPreviewKey(object sender, Gestures::KeyEventArgs e)
        {
            // Applies to both key-down and key-up: the event is marked handled when its key states
            // match F4's current states and Alt is the only modifier held.
            if (e.KeyStates == Gestures::Keyboard.GetKeyStates(Gestures::Key.F4) && Gestures::Keyboard.Modifiers == Gestures::ModifierKeys.Alt)
            {
                e.Handled = true;
            }
        }

        private void OnSourceInitialized(object sender, EventArgs e)
        {
            //注册设备插拔监听事件
            StartListening();
            // 添加句柄钩子
            HwndSource source = HwndSource.FromHwnd(new WindowInteropHelper(AssociatedObject).Handle);
            source?.AddHook(WndProc);
        }

        /// <summary>
        /// 窗口最大化的时候不要覆盖任务栏。
        /// </summary>
        /// <param name="hwnd">窗口句柄</param>
        /// <param name="lParam">LPARAM 值。</param>
        [HandleProcessCorruptedStateExceptions, SecuritySafeCritical]
        private static void AdjustMaximizedBounds(IntPtr hwnd, IntPtr lParam)
        {
            // Either pointer being zero means there is nothing to adjust.
            if (hwnd == IntPtr.Zero || lParam == IntPtr.Zero)
            {
                return;
            }

            try
            {
                MINMAXINFO mmi = (MINMAXINFO) Marshal.PtrToStructure(lParam, typeof(MINMAXINFO));

                // 获取用于安置窗口的最接近矩形的句柄
                IntPtr monitorHandle = NativeMethods.MonitorFromWindow(hwnd, 2);

                if (monitorHandle != IntPtr.Zero)
                {
                    MONITORINFO monitorInfo = new MONITORINFO();
                    NativeMethods.GetMonitorInfo(monitorHandle, monitorInfo);
                    RECT rcWorkArea = monitorInfo.rcWork;
                    RECT rcMonitorArea = monitorInfo.rcMonitor;
                    // Position is the work area's offset inside the monitor, and size is the work
                    // area itself: a 1920×1080 monitor with a 40-pixel bar at the bottom gives
                    // position (0,0) and size 1920×1040.
                    mmi.ptMaxPosition.x = Math.Abs(rcWorkArea.left - rcMonitorArea.left);
                    mmi.ptMaxPosition.y = Math.Abs(rcWorkArea.top - rcMonitorArea.top);
                    mmi.ptMaxSize.x = Math.Abs(rcWorkArea.right - rcWorkArea.left);
                    mmi.ptMaxSize.y = Math.Abs(rcWorkArea.bottom - rcWorkArea.top);

                    // Writes the edited structure back into the caller's buffer, which is how the
                    // new limits reach the system.
                    Marshal.StructureToPtr(mmi, lParam, true);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// 监听系统信息(USB设备插拔)
        /// Hook方法
        /// </summary>
        /// <param name="hwnd">窗口句柄。</param>
        /// <param name="msg">消息编号。</param>
        /// <param name="wParam">WPARAM 值。</param>
        /// <param name="lParam">LPARAM 值。</param>
        /// <param name="handled">该消息是否已经处理。</param>
        /// <returns>特定于消息内容的结果。</returns>
        [HandleProcessCorruptedStateExceptions, SecuritySafeCritical]
        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            try
            {
                switch (msg)
                {
                    // WM_GETMINMAXINFO
                    case 36:
                        // handled stops WPF's own processing of this message; the bounds come only
                        // from AdjustMaximizedBounds.
                        handled = true;
                        AdjustMaximizedBounds(hwnd, lParam);
                        break;

                    // WM_DEVICECHANGE
                    case 537:
                        handled = true;
                        DeviceStatus status;
                        if (lParam != IntPtr.Zero)
                        {
                            int eventCode = wParam.ToInt32();

                            // The event code in wParam is turned into a DeviceStatus through its
                            // decimal string.
                            if (!Enum.TryParse(eventCode.ToString(), out status) || !Enum.IsDefined(typeof(DeviceStatus), status))
                            {
                                return IntPtr.Zero;
                            }
                        }
                        else { return IntPtr.Zero; }

                        // Only messages whose second header int equals 2 go on.
                        if (((NotificationHeader) Marshal.PtrToStructure(lParam, typeof(NotificationHeader))).EventCode != 2)
                        {
                            return IntPtr.Zero;
                        }

                        var current = this.Status();
                        // A repeat of the stored status is dropped until the worker resets it to
                        // None, so a burst of identical codes queues one event.
                        if (current != status)
                        {
                            this.Status(status);
                            var header = (DeviceBroadcastHeader) Marshal.PtrToStructure(lParam, typeof(DeviceBroadcastHeader));

                            pendingEvents.Enqueue(new DeviceEvent {Status = status, DeviceId = header.DeviceId});

                            // Wakes ProcessEvents if it is waiting on an empty queue.
                            eventSignal.Set();
                        }

                        break;
                }
            }
            catch
            {
            }

            return IntPtr.Zero;
        }

        #endregion Win API

        /// <summary>监听USB设备插拔</summary>
        private void ProcessEvents()
        {
            while (true)
            {
                // Blocks only while the queue is empty; queued events are handled without waiting
                // for the signal.
                if (pendingEvents.IsEmpty)
                    eventSignal.WaitOne();

                try
                {
                    var pending = new PendingEventHolder();
                    if (!pendingEvents.IsEmpty)
                    {
                        // One event per pass; the UI is notified only when UpdateDrives reports a
                        // change.
                        if (pendingEvents.TryDequeue(out pending.Event) && UpdateDrives(pending.Event.DeviceId))
                            DispatcherHelper.AsyncRunOnUI(pending.NotifyDrivesChanged);
                    }
                }
                catch
                {
                }

                // The reset and the status clear come after every pass, including one that threw.
                eventSignal.Reset();
                this.Status(DeviceStatus.None);
            }
        }
    }
}
