using System.Runtime.InteropServices;

namespace WindowsBackUp.Helper
{
    /// <summary>
    /// 显示器信息 (Win32 MONITORINFO): the monitor rectangle and its work area. A class, so
    /// GetMonitorInfo fills the instance that is passed in.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public class MONITORINFO
    {
        public int cbSize = Marshal.SizeOf(typeof(MONITORINFO));
        public RECT rcMonitor;
        public RECT rcWork;
        public int dwFlags;
    }
}
