/// <summary>
/// Kind of a USB disk.
/// </summary>
public enum UsbDiskType : int
{
    USB_DISK_UNKNOWN = 0,
    USB_DISK_FLASH = 1,
    USB_DISK_MOBILE_HARDDISK = 2,
}
