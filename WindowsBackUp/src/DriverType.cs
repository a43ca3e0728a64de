/// <summary>
/// Drive type as the Win32 GetDriveType returns it (PartitionInfo.Drtype holds the number as text).
/// </summary>
public enum DriverType : int
{
    Unknown = 0,
    NoRootDirectory = 1,
    Removable = 2,
    Fixed = 3,
    Network = 4,
    CDRom = 5,
    Ram = 6,
}
