/*
 * What an enumeration lists, disk partitions or volumes, held in a signed byte.
 */
namespace WindowsBackUp.Service
{
    public enum EnumDeviceType : sbyte
    {
        ENUM_DEV_UNKNOWN = 0,
        ENUM_DEV_DISK_PART = 1,
        ENUM_DEV_VOLUME = 2
    }
}
