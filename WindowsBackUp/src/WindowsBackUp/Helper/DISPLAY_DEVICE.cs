/*
 * Describes a display adapter or monitor for native display enumeration. It holds fixed-length
 * name, description, ID and registry-key strings, plus a bitmask of state flags.
 */
using System;
using System.Runtime.InteropServices;


namespace WindowsBackUp.Helper
{
    /// <summary>
    /// cb must hold the marshaled size of this struct before it is passed to native code, because
    /// the callee reads the layout from that size.
    /// </summary>
    public struct DISPLAY_DEVICE
    {
        [MarshalAs(UnmanagedType.U4)]
        public int cb;
        /// <summary>
        /// The strings are fixed inline buffers of 32 characters for the name and 128 characters
        /// for each of the others.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string DeviceName;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
        public string DeviceString;
        [MarshalAs(UnmanagedType.U4)]
        public DisplayDeviceStateFlags StateFlags;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
        public string DeviceID;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
        public string DeviceKey;
    }
    /// <summary>
    /// The flags combine with bitwise OR; for example, AttachedToDesktop | PrimaryDevice gives 0x5
    /// for the main attached display.
    /// </summary>
    [Flags]
    public enum DisplayDeviceStateFlags : int
    {
        None = 0,
        /// <summary>The device is part of the desktop.</summary>
        AttachedToDesktop = 0x1,
        MultiDriver = 0x2,
        /// <summary>The device is the primary desktop.</summary>
        PrimaryDevice = 0x4,
        /// <summary>Represents a pseudo device used to mirror application drawing for remoting or other purposes.</summary>
        MirroringDriver = 0x8,
        /// <summary>The device is VGA compatible.</summary>
        VGACompatible = 0x10,
        /// <summary>The device is removable; it cannot be the primary display.</summary>
        Removable = 0x20,
        /// <summary>The device has more display modes than its output devices support.</summary>
        ModesPruned = 0x8000000,
        Remote = 0x4000000,
        Disconnect = 0x2000000
    }
}
