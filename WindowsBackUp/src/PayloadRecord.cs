/// <summary>
/// Holds a count, a byte payload, a 64-bit position and integer flags as plain get and set pairs
/// with no checks, added to what CodecOptions carries.
/// </summary>
internal sealed class PayloadRecord : CodecOptions
{
    private int _count;
    private byte[] _payload;
    private long _position;
    private int _flags;

    public int Count()
    {
        return _count;
    }

    public void SetCount(int value)
    {
        _count = value;
    }

    public byte[] GetPayload()
    {
        return _payload;
    }

    /// <summary>
    /// Keeps the caller's array itself, so later changes to it show through GetPayload.
    /// </summary>
    public void SetPayload(byte[] value)
    {
        _payload = value;
    }

    public long GetPosition()
    {
        return _position;
    }

    public void SetPosition(long value)
    {
        _position = value;
    }

    public int GetFlags()
    {
        return _flags;
    }

    public void SetFlags(int value)
    {
        _flags = value;
    }
}
