namespace WindowsBackUp.Models.Enums
{
    /// <summary>
    /// DEV_UNKNOWN is 0, so an unset value means unknown.
    /// </summary>
    public enum DeviceType
    {
        DEV_UNKNOWN,
        DEV_DISK,
        DEV_ANDROID,
        DEV_IPHONE,
        DEV_CAMERA
    }
}
