using System;
using System.Text;
using WindowsBackUp.Models.Enums;

/// <summary>
/// Incremental hasher: call Update any number of times, then Finish, which writes the 16-byte
/// digest and resets the instance so it can be reused.
/// </summary>
public sealed class Md5Hasher
{
    /// <summary>
    /// Chaining words, little-endian; Initialize sets them and Transform adds into them once per
    /// 64-byte block.
    /// </summary>
    private uint[] state = new uint[4]; // state (ABCD)
    /// <summary>
    /// count[0] holds the low 32 bits and count[1] the high 32 bits of the message length in bits.
    /// </summary>
    private uint[] count = new uint[2]; // number of bits, modulo 2^64 (lsb first)
    /// <summary>
    /// Holds the bytes of an unfinished block, always fewer than 64 between calls.
    /// </summary>
    private byte[] buffer = new byte[64]; // input buffer

    public Md5Hasher()
    {
        Initialize();
    }

    public static string HashString(string text)
    {
        string value = text;
        // A null or empty text returns an empty string rather than a digest.
        if (!string.IsNullOrEmpty(value) == false) return string.Empty;
        return HashBytes(Encoding.UTF8.GetBytes(text));
    }

    public static string HashBytes(byte[] data)
    {
        // A null or empty array returns an empty string, so no digest of zero bytes is ever
        // produced here.
        if (data == null || data.Length == 0) return string.Empty;

        Md5Hasher hasher = new Md5Hasher();
        hasher.Update(data, 0, data.Length);

        // 16bytes
        byte[] digest = new byte[16];
        hasher.Finish(digest);
        string hex = ToHex(digest);
        return hex;
    }

    /// <summary>
    /// Each byte becomes two characters, high nibble first, taken from the first 16 entries of
    /// BaseN32.Digits; a 16-byte digest gives 32 characters.
    /// </summary>
    private static string ToHex(byte[] data)
    {
        // two chars per byte
        char[] chars = new char[data.Length * 2];

        for (int i = 0; i < data.Length; i++)
        {
            int value = data[i] & 0xff;
            chars[i * 2] = TS.Common.Encryption.BaseN32.Digits[value >> 4];
            chars[i * 2 + 1] = TS.Common.Encryption.BaseN32.Digits[value & 0xf];
        }
        return new string(chars);
    }

    public void Update(byte[] input, int offset, int length)
    {
        if (input == null) return;
        if (length <= 0) return;

        // Bytes already buffered: the bit count divided by 8, modulo 64. Example: 80 bits counted
        // gives index 10, so 54 more bytes complete the block.
        int index = (int)(count[0] >> 3 & 0x3f);

        // Adds length*8 to the low word; if the sum wrapped, it is smaller than what was added, so
        // the carry goes into the high word.
        if ((count[0] += (uint)(length << 3)) < (length << 3))
        {
            count[1]++; /* Carry from low to high bitcount */
        }
        // The bits of length*8 that do not fit in 32 bits go into the high word.
        count[1] += (uint)(length >> 29);

        int partLength = 64 - index;
        int processed;

        // Fill the partial block first, then hash whole 64-byte blocks straight from the input,
        // and keep only the tail.
        if (length >= partLength)
        {
            Buffer.BlockCopy(input, offset, buffer, index, partLength);
            Transform(this.buffer);
            processed = partLength;

            /* Process data in 64-byte chunks */
            for (; processed + 63 < length; processed += 64)
            {
                byte[] block = new byte[64];
                Buffer.BlockCopy(input, offset + processed, block, 0, 64);
                Transform(block);
            }

            index = 0;
        }
        else
        {
            processed = 0;
        }

        /* Handle any remaining bytes of data. */
        Buffer.BlockCopy(input, offset + processed, buffer, index, length - processed);
    }

    /// <summary>
    /// digest must hold at least 16 bytes. After this call the instance is reset and its earlier
    /// input is gone.
    /// </summary>
    public void Finish(byte[] digest)
    {
        // 8bytes
        var bits = new byte[8];
        // The length is encoded before padding because the padding Update calls below increase
        // count.
        Encode(bits, count, 8);

        uint bitCount = count[0];

        uint index = ((uint)bitCount >> 3) & 0x3f;
        // Pads so the buffered length ends at 56 modulo 64, leaving room for the 8 length bytes.
        // Example: index 10 pads 46 bytes; index 60 pads 60 bytes, reaching 120.
        uint padding = index < 56 ? (56 - index) : (120 - index);

        var padBytes = new byte[64];
        padBytes[0] = 0x80;

        Update(padBytes, 0, (int)padding);
        // The 8 length bytes complete the last block, so buffer is empty when state is encoded.
        Update(bits, 0, 8);
        Encode(digest, state, 16);

        this.Initialize();
    }

    private void Initialize()
    {
        state[0] = 0x67452301;
        state[1] = 0xefcdab89;
        state[2] = 0x98badcfe;
        state[3] = 0x10325476;

        count[0] = 0;
        count[1] = 0;

        Array.Clear(this.buffer, 0, this.buffer.Length);
    }

    private void Transform(byte[] block)
    {
        uint p;
        uint q;
        uint r;
        uint s;

        p = state[0];
        q = state[1];
        r = state[2];
        s = state[3];

        uint[] x = new uint[16];
        // Block words are read little-endian; block must have at least 64 bytes.
        Decode(x, block, 64);

        p = FF(p, q, r, s, x[0], 7, 0xd76aa478);
        s = FF(s, p, q, r, x[1], 12, 0xe8c7b756);
        r = FF(r, s, p, q, x[2], 17, 0x242070db);
        q = FF(q, r, s, p, x[3], 22, 0xc1bdceee);
        p = FF(p, q, r, s, x[4], 7, 0xf57c0faf);
        s = FF(s, p, q, r, x[5], 12, 0x4787c62a);
        r = FF(r, s, p, q, x[6], 17, 0xa8304613);
        q = FF(q, r, s, p, x[7], 22, 0xfd469501);
        p = FF(p, q, r, s, x[8], 7, 0x698098d8);
        s = FF(s, p, q, r, x[9], 12, 0x8b44f7af);
        r = FF(r, s, p, q, x[10], 17, 0xffff5bb1);
        q = FF(q, r, s, p, x[11], 22, 0x895cd7be);
        p = FF(p, q, r, s, x[12], 7, 0x6b901122);
        s = FF(s, p, q, r, x[13], 12, 0xfd987193);
        r = FF(r, s, p, q, x[14], 17, 0xa679438e);
        q = FF(q, r, s, p, x[15], 22, 0x49b40821);

        p = GG(p, q, r, s, x[1], 5, 0xf61e2562);
        s = GG(s, p, q, r, x[6], 9, 0xc040b340);
        r = GG(r, s, p, q, x[11], 14, 0x265e5a51);
        q = GG(q, r, s, p, x[0], 20, 0xe9b6c7aa);
        p = GG(p, q, r, s, x[5], 5, 0xd62f105d);
        s = GG(s, p, q, r, x[10], 9, 0x02441453);
        r = GG(r, s, p, q, x[15], 14, 0xd8a1e681);
        q = GG(q, r, s, p, x[4], 20, 0xe7d3fbc8);
        p = GG(p, q, r, s, x[9], 5, 0x21e1cde6);
        s = GG(s, p, q, r, x[14], 9, 0xc33707d6);
        r = GG(r, s, p, q, x[3], 14, 0xf4d50d87);
        q = GG(q, r, s, p, x[8], 20, 0x455a14ed);
        p = GG(p, q, r, s, x[13], 5, 0xa9e3e905);
        s = GG(s, p, q, r, x[2], 9, 0xfcefa3f8);
        r = GG(r, s, p, q, x[7], 14, 0x676f02d9);
        q = GG(q, r, s, p, x[12], 20, 0x8d2a4c8a);

        p = HH(p, q, r, s, x[5], 4, 0xfffa3942);
        s = HH(s, p, q, r, x[8], 11, 0x8771f681);
        r = HH(r, s, p, q, x[11], 16, 0x6d9d6122);
        q = HH(q, r, s, p, x[14], 23, 0xfde5380c);
        p = HH(p, q, r, s, x[1], 4, 0xa4beea44);
        s = HH(s, p, q, r, x[4], 11, 0x4bdecfa9);
        r = HH(r, s, p, q, x[7], 16, 0xf6bb4b60);
        q = HH(q, r, s, p, x[10], 23, 0xbebfbc70);
        p = HH(p, q, r, s, x[13], 4, 0x289b7ec6);
        s = HH(s, p, q, r, x[0], 11, 0xeaa127fa);
        r = HH(r, s, p, q, x[3], 16, 0xd4ef3085);
        q = HH(q, r, s, p, x[6], 23, 0x04881d05);
        p = HH(p, q, r, s, x[9], 4, 0xd9d4d039);
        s = HH(s, p, q, r, x[12], 11, 0xe6db99e5);
        r = HH(r, s, p, q, x[15], 16, 0x1fa27cf8);
        q = HH(q, r, s, p, x[2], 23, 0xc4ac5665);
        p = II(p, q, r, s, x[0], 6, 0xf4292244);
        s = II(s, p, q, r, x[7], 10, 0x432aff97);
        r = II(r, s, p, q, x[14], 15, 0xab9423a7);
        q = II(q, r, s, p, x[5], 21, 0xfc93a039);
        p = II(p, q, r, s, x[12], 6, 0x655b59c3);
        s = II(s, p, q, r, x[3], 10, 0x8f0ccc92);
        r = II(r, s, p, q, x[10], 15, 0xffeff47d);
        q = II(q, r, s, p, x[1], 21, 0x85845dd1);
        p = II(p, q, r, s, x[8], 6, 0x6fa87e4f);
        s = II(s, p, q, r, x[15], 10, 0xfe2ce6e0);
        r = II(r, s, p, q, x[6], 15, 0xa3014314);
        q = II(q, r, s, p, x[13], 21, 0x4e0811a1);
        p = II(p, q, r, s, x[4], 6, 0xf7537e82);
        s = II(s, p, q, r, x[11], 10, 0xbd3af235);
        r = II(r, s, p, q, x[2], 15, 0x2ad7d2bb);
        q = II(q, r, s, p, x[9], 21, 0xeb86d391);

        state[0] += p;
        state[1] += q;
        state[2] += r;
        state[3] += s;
    }

    /// <summary>
    /// length is in bytes and must be a multiple of 4; each uint is written low byte first.
    /// </summary>
    private void Encode(byte[] output, uint[] input, int length)
    {
        int j = 0;
        for (int i = 0; i < length; i += 4)
        {
            output[i] = (byte)(input[j]);
            output[i + 1] = (byte)(input[j] >> 8);
            output[i + 2] = (byte)(input[j] >> 16);
            output[i + 3] = (byte)(input[j] >> 24);
            j++;
        }
    }

    private void Decode(uint[] output, byte[] input, int length)
    {
        int j = 0;
        for (int i = 0; i < length; i += 4)
        {
            output[j] = input[i] | (uint)input[i + 1] << 8 | (uint)input[i + 2] << 16 | (uint)input[i + 3] << 24;
            j++;
        }
    }

    private static uint FF(uint a, uint b, uint c, uint d, uint x, int s, uint t)
    {
        return RotateLeft(a + ((b & c) | (~b & d)) + x + t, s) + b;
    }

    private static uint GG(uint a, uint b, uint c, uint d, uint x, int s, uint t)
    {
        return RotateLeft(a + ((b & d) | (c & ~d)) + x + t, s) + b;
    }

    private static uint HH(uint a, uint b, uint c, uint d, uint x, int s, uint t)
    {
        return RotateLeft(a + (b ^ c ^ d) + x + t, s) + b;
    }

    private static uint II(uint a, uint b, uint c, uint d, uint x, int s, uint t)
    {
        return RotateLeft(a + (c ^ (b | ~d)) + x + t, s) + b;
    }

    private static uint RotateLeft(uint value, int shift)
    {
        return value << shift | value >> (32 - shift);
    }

    /// <summary>
    /// Field order is part of the fingerprint, so reordering writes changes every stored value.
    /// Text bytes are written raw with no length or separator, so only their concatenation reaches
    /// the hash; a null or empty text adds nothing.
    /// </summary>
    public static byte[] ComputeFingerprint(ulong value1, ulong value2, PartitionTableType tableType, string text1, string text2, string text3, string text4, string text5)
    {
        using (var stream = new System.IO.MemoryStream())
        {
            using (var binWriter = new System.IO.BinaryWriter(stream))
            {
                binWriter.Write(value1);
                binWriter.Write(value2);
                binWriter.Write((int)tableType);

                if (!string.IsNullOrEmpty(text1))
                {
                    binWriter.Write(Encoding.UTF8.GetBytes(text1));
                }

                if (!string.IsNullOrEmpty(text2))
                {
                    binWriter.Write(Encoding.UTF8.GetBytes(text2));
                }

                if (!string.IsNullOrEmpty(text3))
                {
                    binWriter.Write(Encoding.UTF8.GetBytes(text3));
                }

                if (!string.IsNullOrEmpty(text4))
                {
                    binWriter.Write(Encoding.UTF8.GetBytes(text4));
                }

                if (!string.IsNullOrEmpty(text5))
                {
                    binWriter.Write(Encoding.UTF8.GetBytes(text5));
                }

                var result = stream.ToArray();

                // 16bytes
                var hash = new byte[16];
                var hasher = new Md5Hasher();
                hasher.Update(result, 0, result.Length);
                hasher.Finish(hash);
                return hash;
            }
        }
    }

    public static string ComputeFingerprintHex(ulong value1, ulong value2, PartitionTableType tableType, string text1, string text2, string text3, string text4, string text5)
    {
        return Md5Hasher.ToHex(Md5Hasher.ComputeFingerprint(value1, value2, tableType, text1, text2, text3, text4, text5));
    }
}
