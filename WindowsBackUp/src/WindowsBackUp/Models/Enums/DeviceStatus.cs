/*
 * Device notification values; None is -1, so it never equals any of the other codes.
 */
namespace WindowsBackUp.Models.Enums
{
    public enum DeviceStatus : int
    {
        None = -1,
        DeviceChange = 0x219,
        DeviceArrival = 0x8000,
        DeviceRemoveComplete = 0x8004,
    }
}
