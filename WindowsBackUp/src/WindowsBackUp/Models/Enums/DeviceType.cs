/*
 * Kind of attached device: unknown (zero and the default), disk, Android, iPhone or camera.
 */
namespace WindowsBackUp.Models.Enums
{
    public enum DeviceType : int
    {
        DEV_UNKNOWN = 0,
        DEV_DISK = 1,
        DEV_ANDROID = 2,
        DEV_IPHONE = 3,
        DEV_CAMERA = 4,
    }
}
