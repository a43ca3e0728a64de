using System;

namespace WindowsBackUp.Helper
{
    /// <summary>
    /// Values combine bitwise. For example, AttachedToDesktop | PrimaryDevice is 5.
    /// </summary>
    [Flags]
	public enum DisplayDeviceStateFlags
	{
        None = 0,
        AttachedToDesktop = 1,
        MultiDriver = 2,
        PrimaryDevice = 4,
        MirroringDriver = 8,
        VGACompatible = 16,
        Removable = 32,
        ModesPruned = 0x8000000,
        Remote = 0x4000000,
        Disconnect = 0x2000000
    }
}
