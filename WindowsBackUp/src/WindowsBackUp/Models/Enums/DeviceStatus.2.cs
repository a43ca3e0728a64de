namespace WindowsBackUp.Models.Enums
{
    /// <summary>
    /// 0x219 is the WM_DEVICECHANGE message; 0x8000 and 0x8004 are arrival and removal codes
    /// carried with it.
    /// </summary>
    public enum DeviceStatus
    {
        None = -1,
        DeviceChange = 0x219,
        DeviceArrival = 0x8000,
        DeviceRemoveComplete = 0x8004
    }
}
