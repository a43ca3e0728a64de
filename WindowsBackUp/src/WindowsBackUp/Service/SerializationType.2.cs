namespace WindowsBackUp.Service
{
    /// <summary>
    /// 序列化/反序列化类型 protobuf 或json
    /// </summary>
    public enum SerializationType : sbyte
    {
        /// <summary>
        /// SERIAL_UNKNOWN is 0, so a default value names no format.
        /// </summary>
        SERIAL_UNKNOWN = 0x0,//未知的类型

        SERIAL_PROTO = 0x1,//protobuf

        SERIAL_JSON = 0x2//json
    }
}
