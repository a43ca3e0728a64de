namespace WindowsBackUp.Service
{
    /// <summary>
    /// 枚举盘符类型
    /// </summary>
    public enum EnumDeviceType : sbyte
    {
        /// <summary>
        /// sbyte-backed, so values must stay within -128 to 127.
        /// </summary>
        ENUM_DEV_UNKNOWN = 0x0,  // 未知的设备类型
        ENUM_DEV_DISK_PART = 0x1,// 分区分表设备，执行枚举操作时，填充分区信息
        ENUM_DEV_VOLUME = 0x2,   // 卷设备，执行枚举操作时填充卷信息
    }
}
