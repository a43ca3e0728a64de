/// <summary>
/// Hardware state of a disk (DiskInfo.Hardware_type).
/// </summary>
public enum HardwareType : int
{
    Normal = 0,
    ReadOnly = 1,
}
