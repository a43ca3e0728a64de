using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Security;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using TS.MvvmLight.Interactivity;
using TS.MvvmLight.Threading;
using WindowsBackUp.Helper;
using WindowsBackUp.Models.Enums;

namespace WindowsBackUp.Views
{
    /// <summary>
    /// Watches volume arrival and removal broadcasts for the window it is attached to, and keeps
    /// the maximized window inside the monitor's work area.
    /// </summary>
    public sealed class DeviceChangeBehavior : Behavior<Window>
    {
        /// <summary>
        /// Field order and sizes must match the native layout. It is read from lParam only after
        /// the header shows a volume type.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal struct VolumeBroadcast
        {
            public int Size; public int DeviceType; public int Reserved; public int UnitMask; public short Flags;
        }

        [StructLayout(LayoutKind.Sequential)]
        internal struct DeviceBroadcastHeader
        {
            public int Size; public int DeviceType; public int Reserved;
        }

        internal struct DriveStatusChange
        {
            public DeviceStatus Status;
            public int DriveMask;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        internal struct DeviceInterfaceBroadcast
        {
            public int Size; public int DeviceType; public int Reserved;
            public Guid ClassGuid;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 255)]
            public string Name;
        }

        /// <summary>
        /// The window procedure fills this queue on the UI thread, and the worker loop in
        /// ProcessChanges drains it.
        /// </summary>
        private readonly ConcurrentQueue<DriveStatusChange> pendingChanges = new ConcurrentQueue<DriveStatusChange>();
        private readonly ManualResetEvent changeSignal = new ManualResetEvent(false);
        /// <summary>
        /// Maps a drive letter to its last known readiness. Only the worker thread touches it.
        /// </summary>
        private readonly Dictionary<string, bool> driveStates = new Dictionary<string, bool>();

        /// <summary>
        /// Held as a long so Interlocked.Read gives an atomic read on 32-bit processes too. It
        /// starts at -1, before any broadcast has been seen.
        /// </summary>
        private long status = -1;
        public DeviceStatus GetStatus()
        {
            int num = (int)Interlocked.Read(ref status);
            return (DeviceStatus)num;
        }

        public void SetStatus(DeviceStatus value)
        {
            Interlocked.Exchange(ref status, (int)value);
        }

        /// <summary>
        /// Removing the handlers first keeps a repeated attach from subscribing them twice.
        /// </summary>
        protected override void OnAttached()
        {
            AssociatedObject.PreviewKeyDown -= OnPreviewKey;
            AssociatedObject.PreviewKeyUp -= OnPreviewKey;
            AssociatedObject.SourceInitialized -= OnSourceInitialized;

            AssociatedObject.PreviewKeyDown += OnPreviewKey;
            AssociatedObject.PreviewKeyUp += OnPreviewKey;
            AssociatedObject.SourceInitialized += OnSourceInitialized;
        }

        /// <summary>
        /// Swallows Alt+F4, but only when Alt is the sole modifier held, so the keyboard cannot
        /// close the window.
        /// </summary>
        void OnPreviewKey(object sender, KeyEventArgs e)
        {
            if (e.KeyStates == Keyboard.GetKeyStates(Key.F4))
            {
                if (Keyboard.Modifiers == ModifierKeys.Alt)
                {
                    e.Handled = true;
                }
            }
        }

        void OnSourceInitialized(object sender, EventArgs e)
        {
            // Each call starts another endless worker loop, so this must run once per window.
            StartProcessing();
            var hwndSource = HwndSource.FromHwnd(new WindowInteropHelper(AssociatedObject).Handle);
            hwndSource?.AddHook(WndProc);
        }

        /// <summary>
        /// Lets the catch blocks also see corrupted-state exceptions, so no exception escapes into
        /// the message loop.
        /// </summary>
        [HandleProcessCorruptedStateExceptions, SecuritySafeCritical]
        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            try
            {
                switch (msg)
                {
                    // The message whose lParam points to the MINMAXINFO used for maximizing.
                    // Marked handled so default processing does not overwrite the adjusted values.
                    case 0x0024:
                        handled = true;
                        AdjustMaximizedSize(hwnd, lParam);
                        break;
                    case 0x0219:
                        handled = true;

                        // Some device-change messages carry no structure, and those are ignored.
                        if (lParam != System.IntPtr.Zero)
                        {
                            Int32 n1 = wParam.ToInt32();
                            string str2 = n1.ToString();
                            DeviceStatus deviceready;
                            // The wParam event code is turned into a DeviceStatus through its
                            // numeric text.
                            if (Enum.TryParse(str2, out deviceready) && Enum.IsDefined(typeof(DeviceStatus), deviceready))
                            {
                                var s = (DeviceBroadcastHeader)Marshal.PtrToStructure(lParam, typeof(DeviceBroadcastHeader));
                                // Only the device type this code reads as a VolumeBroadcast
                                // continues. Anything else returns at once.
                                if (s.DeviceType != 2)
                                {
                                    return IntPtr.Zero;
                                }

                                // Repeated broadcasts of the same status are dropped until the
                                // worker resets the status to None after processing.
                                if (GetStatus() != deviceready)
                                {
                                    SetStatus(deviceready);
                                    var diskStruct = (VolumeBroadcast)Marshal.PtrToStructure(lParam, typeof(VolumeBroadcast));
                                    pendingChanges.Enqueue(new DriveStatusChange()
                                    {
                                        Status = deviceready,
                                        DriveMask = diskStruct.UnitMask
                                    });
                                    changeSignal.Set();
                                }
                            }
                        }
                        break;
                }
            }
            catch
            {
                // ignored
            }
            return IntPtr.Zero;
        }

        private void StartProcessing()
        {
            Task.Factory.StartNew(ProcessChanges, TaskCreationOptions.LongRunning);
        }

        /// <summary>
        /// Bit i of the mask stands for drive letter 'A'+i, so mask 0x10 means E. Returns true when
        /// a drive is new or its readiness changed. A DriveInfo failure counts as not ready.
        /// </summary>
        private bool UpdateDriveStates(int unitmask)
        {
            bool canChanged = false;
            // 0x1a is 26, one bit for each letter A to Z.
            for (byte i = 0; i < 0x1a; i++)
            {
                if ((unitmask & 0x0001) > 0)
                {
                    var blk = (byte)(Encoding.ASCII.GetBytes("A")[0] + i);
                    var p = Encoding.ASCII.GetString(new[] { blk });
                    var isReady = false;
                    try
                    {
                        var drive = new System.IO.DriveInfo(p);
                        isReady = drive.IsReady;
                    }
                    catch
                    {
                    }

                    if (!driveStates.ContainsKey(p))
                    {
                        driveStates.Add(p, isReady);
                        canChanged = true;
                    }
                    else
                    {
                        if (driveStates[p] != isReady)
                        {
                            canChanged = true;
                        }
                        driveStates[p] = isReady;
                    }
                }
                // Shifting the mask puts the next letter's bit into bit 0.
                unitmask >>= 1;
            }
            return canChanged;
        }

        [HandleProcessCorruptedStateExceptions, SecuritySafeCritical]
        private static void AdjustMaximizedSize(IntPtr hwnd, IntPtr lParam)
        {
            if ((hwnd == IntPtr.Zero) || (lParam == IntPtr.Zero))
            {
                return;
            }

            try
            {
                // PtrToStructure returns a copy, so the edits are written back below.
                var mis = (MINMAXINFO)Marshal.PtrToStructure(lParam, typeof(MINMAXINFO));
                var monitor = NativeMethods.MonitorFromWindow(hwnd, 2);

                if (monitor != IntPtr.Zero)
                {
                    MONITORINFO limits = new MONITORINFO();

                    NativeMethods.GetMonitorInfo(monitor, limits);

                    RECT rcWorkArea = limits.rcWork;
                    RECT rcMonitorArea = limits.rcMonitor;

                    // Position is the work area's offset inside the monitor, and size is the work
                    // area's extent. Example: a 1920x1080 monitor with a 40 px bottom taskbar
                    // gives position (0,0) and size 1920x1040.
                    mis.ptMaxPosition.x = Math.Abs(rcWorkArea.left - rcMonitorArea.left);
                    mis.ptMaxPosition.y = Math.Abs(rcWorkArea.top - rcMonitorArea.top);
                    mis.ptMaxSize.x = Math.Abs(rcWorkArea.right - rcWorkArea.left);
                    mis.ptMaxSize.y = Math.Abs(rcWorkArea.bottom - rcWorkArea.top);

                    Marshal.StructureToPtr(mis, lParam, true);
                }
            }
            catch
            {
                //ignored
            }
        }

        /// <summary>
        /// Handles one queued change per pass. It waits only when the queue is empty, so items
        /// queued during a pass are still processed even after Reset.
        /// </summary>
        private void ProcessChanges()
        {
            while (true)
            {
                if (pendingChanges.IsEmpty)
                {
                    changeSignal.WaitOne();
                }

                try
                {
                    if (!pendingChanges.IsEmpty)
                    {
                        if (pendingChanges.TryDequeue(out var item))
                        {
                            if (UpdateDriveStates(item.DriveMask))
                            {
                                DispatcherHelper.SyncRunOnUI(() =>
                                {
                                    SetStatus(item.Status);
                                });
                            }
                        }
                    }
                }
                catch
                {
                    //ignored
                }

                // Resetting after the pass is safe because the IsEmpty check above runs before
                // every wait.
                changeSignal.Reset();

                // Setting the status back to None lets the window procedure accept the next
                // broadcast, even one of the same kind.
                SetStatus(DeviceStatus.None);
            }
        }
    }
}
