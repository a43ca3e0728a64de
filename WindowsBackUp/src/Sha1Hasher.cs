/*
 * Computes a SHA-1 digest incrementally. Bytes from either Update overload are packed big-endian
 * into 32-bit words in a four-byte buffer. AddWord collects 16 words per 64-byte block and runs
 * ProcessCore each time a block fills. WriteDigest pads the message, appends its bit length,
 * writes out the 20-byte state and resets, so one instance can hash one message after another.
 * Clone and Restore copy the whole in-progress state, so a partly hashed stream can be saved and
 * returned to later.
 */
using System;

/// <summary>
/// SHA-1 hash computation.
/// </summary>
internal sealed class Sha1Hasher
{
    /// <summary>
    /// Bytes of the word being assembled; _bufferLen counts how many of its four are filled.
    /// </summary>
    private byte[] _buffer;
    private int _bufferLen;
    /// <summary>
    /// Bytes fed since the last reset; Pad turns this into the message length.
    /// </summary>
    private long _byteCount;
    private uint _a;
    private uint _b;
    private uint _c;
    private uint _d;
    private uint _e;
    /// <summary>
    /// Next free slot among the first 16 entries of _words; reaching 16 triggers ProcessCore.
    /// </summary>
    private int _i;
    /// <summary>
    /// Entries 0 to 15 hold the current block; entries 16 to 79 are the expanded schedule built
    /// inside ProcessCore.
    /// </summary>
    private uint[] _words = new uint[80];

    public Sha1Hasher()
    {
        _buffer = new byte[4];
        Reset();
    }

    public Sha1Hasher(Sha1Hasher source)
    {
        CloneInternal(source);
    }

    public void Update(byte value)
    {
        _buffer[_bufferLen++] = value;
        if (_bufferLen == _buffer.Length)
        {
            AddWord(_buffer, 0);
            _bufferLen = 0;
        }

        _byteCount++;
    }

    /// <summary>
    /// Finishes any partly filled word byte by byte, adds whole words straight from the array, then
    /// buffers the leftover tail. Example: with three bytes buffered and cbSize 10, one byte
    /// finishes the word (offset 1), limit is (9 / 4) * 4 + 1 = 9, words start at offsets 1 and 5,
    /// and the byte at offset 9 is buffered.
    /// </summary>
    public void Update(byte[] array, int ibStart, int cbSize)
    {
        // A negative size is treated as zero, so nothing is hashed.
        cbSize = Math.Max(0, cbSize);
        int offset = 0;
        if (_bufferLen != 0)
        {
            while (offset < cbSize)
            {
                _buffer[_bufferLen++] = array[ibStart + offset++];
                if (_bufferLen == 4)
                {
                    AddWord(_buffer, 0);
                    _bufferLen = 0;
                    break;
                }
            }
        }

        int limit = ((cbSize - offset) / 4) * 4 + offset;
        for (; offset < limit; offset += 4)
        {
            AddWord(array, ibStart + offset);
        }

        while (offset < cbSize)
        {
            _buffer[_bufferLen++] = array[ibStart + offset++];
        }

        _byteCount += cbSize;
    }

    public void Pad()
    {
        // Taken before the 0x80 marker and zero bytes are added, so padding never counts toward
        // the length; 3 bytes give 24.
        long bitCount = _byteCount << 3;
        Update((byte)128);
        // Zero bytes only fill out the current word; unused words before the length are already
        // zero because ProcessCore and Reset clear them.
        while (_bufferLen != 0)
        {
            Update((byte)0);
        }

        WriteLength(bitCount);
        ProcessCore();
    }

    public int BlockSize()
    {
        return 64;
    }

    /// <summary>
    /// Overwrites every field with source's; _words already exists here through its field
    /// initializer, even when called from the copy constructor.
    /// </summary>
    private void CloneInternal(Sha1Hasher source)
    {
        _buffer = new byte[source._buffer.Length];
        Buffer.BlockCopy(source._buffer, 0, _buffer, 0, source._buffer.Length);
        _bufferLen = source._bufferLen;
        _byteCount = source._byteCount;
        _a = source._a;
        _b = source._b;
        _c = source._c;
        _d = source._d;
        _e = source._e;
        Array.Copy(source._words, 0, _words, 0, source._words.Length);
        _i = source._i;
    }

    public int DigestSize()
    {
        return 20;
    }

    public void AddWord(byte[] data, int offset)
    {
        _words[_i] = BigEndianToUInt(data, offset);
        if (++_i == 16)
        {
            ProcessCore();
        }
    }

    /// <summary>
    /// Words 14 and 15 carry the 64-bit length, high half first. When more than 14 words are in use
    /// there is no room, so the block is processed first and the length goes into a fresh zeroed
    /// block.
    /// </summary>
    public void WriteLength(long bitCount)
    {
        if (_i > 14)
        {
            ProcessCore();
        }

        _words[14] = (uint)(bitCount >> 32);
        _words[15] = (uint)bitCount;
    }

    /// <summary>
    /// output needs 20 bytes from offset. The reset afterwards means a second call yields the
    /// digest of empty input, not the first result again.
    /// </summary>
    public int WriteDigest(byte[] output, int offset)
    {
        Pad();
        UIntToBigEndian(_a, output, offset);
        UIntToBigEndian(_b, output, offset + 4);
        UIntToBigEndian(_c, output, offset + 8);
        UIntToBigEndian(_d, output, offset + 12);
        UIntToBigEndian(_e, output, offset + 16);
        Reset();
        return 20;
    }

    public void Reset()
    {
        _byteCount = 0;
        _bufferLen = 0;
        Array.Clear(_buffer, 0, _buffer.Length);
        _a = 1732584193u;
        _b = 4023233417u;
        _c = 2562383102u;
        _d = 271733878u;
        _e = 3285377520u;
        _i = 0;
        Array.Clear(_words, 0, _words.Length);
    }

    /// <summary>
    /// Bitwise choice: a set bit of x takes the bit from y, a clear bit takes it from z; used for
    /// steps 0 to 19.
    /// </summary>
    private static uint F(uint x, uint y, uint z)
    {
        uint a = x;
        uint b = y;
        uint c = z;
        return (a & b) | ((~a) & c);
    }

    /// <summary>
    /// Parity of the three words, used for steps 20 to 39 and 60 to 79.
    /// </summary>
    private static uint G(uint x, uint y, uint z)
    {
        uint a = x;
        uint b = y;
        uint c = z;
        return a ^ b ^ c;
    }

    /// <summary>
    /// Bitwise majority, set where at least two inputs are set; used for steps 40 to 59.
    /// </summary>
    private static uint H(uint x, uint y, uint z)
    {
        uint a = x;
        uint b = y;
        uint c = z;
        return (a & b) | (a & c) | (b & c);
    }

    private void ProcessCore()
    {
        // Each schedule word is the XOR of four earlier words rotated left by one bit.
        for (int index = 16; index < 80; index++)
        {
            uint temp = _words[index - 3] ^ _words[index - 8] ^ _words[index - 14] ^ _words[index - 16];
            _words[index] = (temp << 1) | (temp >> 31);
        }

        uint a = _a;
        uint b = _b;
        uint c = _c;
        uint d = _d;
        uint e = _e;
        int i = 0;
        // Five steps per pass and four passes make 20 steps per round. Each step renames the roles
        // of the five working variables instead of moving values, so after five steps every
        // variable is back in its starting role.
        for (int j = 0; j < 4; j++)
        {
            e += ((a << 5) | (a >> 27)) + F(b, c, d) + _words[i++] + 1518500249u;
            b = (b << 30) | (b >> 2);
            d += ((e << 5) | (e >> 27)) + F(a, b, c) + _words[i++] + 1518500249u;
            a = (a << 30) | (a >> 2);
            c += ((d << 5) | (d >> 27)) + F(e, a, b) + _words[i++] + 1518500249u;
            e = (e << 30) | (e >> 2);
            b += ((c << 5) | (c >> 27)) + F(d, e, a) + _words[i++] + 1518500249u;
            d = (d << 30) | (d >> 2);
            a += ((b << 5) | (b >> 27)) + F(c, d, e) + _words[i++] + 1518500249u;
            c = (c << 30) | (c >> 2);
        }

        for (int k = 0; k < 4; k++)
        {
            e += ((a << 5) | (a >> 27)) + G(b, c, d) + _words[i++] + 1859775393u;
            b = (b << 30) | (b >> 2);
            d += ((e << 5) | (e >> 27)) + G(a, b, c) + _words[i++] + 1859775393u;
            a = (a << 30) | (a >> 2);
            c += ((d << 5) | (d >> 27)) + G(e, a, b) + _words[i++] + 1859775393u;
            e = (e << 30) | (e >> 2);

            b += ((c << 5) | (c >> 27)) + G(d, e, a) + _words[i++] + 1859775393u;
            d = (d << 30) | (d >> 2);
            a += ((b << 5) | (b >> 27)) + G(c, d, e) + _words[i++] + 1859775393u;
            c = (c << 30) | (c >> 2);
        }

        for (int l = 0; l < 4; l++)
        {
            e += ((a << 5) | (a >> 27)) + H(b, c, d) + _words[i++] + 2400959708u;
            b = (b << 30) | (b >> 2);
            d += ((e << 5) | (e >> 27)) + H(a, b, c) + _words[i++] + 2400959708u;
            a = (a << 30) | (a >> 2);
            c += ((d << 5) | (d >> 27)) + H(e, a, b) + _words[i++] + 2400959708u;
            e = (e << 30) | (e >> 2);

            b += ((c << 5) | (c >> 27)) + H(d, e, a) + _words[i++] + 2400959708u;
            d = (d << 30) | (d >> 2);
            a += ((b << 5) | (b >> 27)) + H(c, d, e) + _words[i++] + 2400959708u;
            c = (c << 30) | (c >> 2);
        }

        for (int m = 0; m < 4; m++)
        {
            e += ((a << 5) | (a >> 27)) + G(b, c, d) + _words[i++] + 3395469782u;
            b = (b << 30) | (b >> 2);
            d += ((e << 5) | (e >> 27)) + G(a, b, c) + _words[i++] + 3395469782u;
            a = (a << 30) | (a >> 2);
            c += ((d << 5) | (d >> 27)) + G(e, a, b) + _words[i++] + 3395469782u;
            e = (e << 30) | (e >> 2);

            b += ((c << 5) | (c >> 27)) + G(d, e, a) + _words[i++] + 3395469782u;
            d = (d << 30) | (d >> 2);
            a += ((b << 5) | (b >> 27)) + G(c, d, e) + _words[i++] + 3395469782u;
            c = (c << 30) | (c >> 2);
        }

        // Folds the block into the chaining state, then zeroes the 16 block words so the next
        // block and any padding gap start from zeros.
        _a += a;
        _b += b;
        _c += c;
        _d += d;
        _e += e;
        _i = 0;
        Array.Clear(_words, 0, 16);
    }

    private static void UIntToBigEndian(uint value, byte[] buffer, int offset)
    {
        buffer[offset] = (byte)(value >> 24);
        buffer[offset + 1] = (byte)(value >> 16);
        buffer[offset + 2] = (byte)(value >> 8);
        buffer[offset + 3] = (byte)value;
    }

    private static uint BigEndianToUInt(byte[] buffer, int offset)
    {
        return (uint)((buffer[offset] << 24) | (buffer[offset + 1] << 16) | (buffer[offset + 2] << 8) | buffer[offset + 3]);
    }

    public Sha1Hasher Clone()
    {
        return new Sha1Hasher(this);
    }

    public void Restore(Sha1Hasher source)
    {
        CloneInternal(source);
    }
}
