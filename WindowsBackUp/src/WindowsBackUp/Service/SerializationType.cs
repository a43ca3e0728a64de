/*
 * Message serialization, SERIAL_PROTO or SERIAL_JSON, held in a signed byte.
 */
namespace WindowsBackUp.Service
{
    public enum SerializationType : sbyte
    {
        SERIAL_UNKNOWN = 0,
        SERIAL_PROTO = 1,
        SERIAL_JSON = 2
    }
}
