using System.Runtime.InteropServices;

namespace WindowsBackUp.Helper
{
    /// <summary>
    /// Size must be set to the struct's marshalled size before the native call fills it in.
    /// </summary>
    public struct DISPLAY_DEVICE
    {
        [MarshalAs(UnmanagedType.U4)]
		public int Size;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
		public string DeviceName;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
		public string DeviceString;

        /// <summary>
        /// Marshalled as a 4-byte unsigned value to match the native flags field.
        /// </summary>
        [MarshalAs(UnmanagedType.U4)]
        public DisplayDeviceStateFlags StateFlags;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
		public string DeviceID;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
		public string DeviceKey;
    }
}
