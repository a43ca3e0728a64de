/// <summary>
/// Wraps an int in a read-only token and masks an int down to its top byte, e.g. 0x12345678 becomes
/// 0x12000000.
/// </summary>
[Marker]
internal struct ValueToken
{

    public readonly int Value;
    public ValueToken(int wsnKey)
    {
        Value = wsnKey;
    }
}

internal static class BitMasks
{
    
    public static int GetTopByte(int key)
    {
      int  v1 = key & -16777216;  //取最高字节
        return v1;
    }
}
