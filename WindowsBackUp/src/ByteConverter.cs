using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// Integers are written big-endian, with signed values as two's complement. For example, short -1
/// becomes FF FF and uint 0x01020304 becomes 01 02 03 04.
/// </summary>
internal static class ByteConverter
{
    public static byte[] EncryptObject(object value, ulong key, IBlockCipher cipher, RandomNumberGenerator random)
    {
        return EncryptBlocks(ToBytes(value), toBuf(key), cipher, random);
    }

    /// <summary>
    /// Empty input throws. The input array is never modified because the work is done on a copy.
    /// Output length is GetKeySize() * count.
    /// </summary>
    public static byte[] EncryptBlocks(byte[] passwd, byte[] key, IBlockCipher bcrypt, RandomNumberGenerator cs)
    {
        if (passwd.Length == 0) throw new ArgumentException();
        int blk_sizeof = bcrypt.GetBlockSize();
        int key_len = bcrypt.GetKeySize();
        int n = passwd.Length % blk_sizeof;
        int count = (passwd.Length + (blk_sizeof - 1)) / blk_sizeof;
        byte[] saltbuf;
        // Input that is an exact number of blocks is copied without padding.
        if (n == 0)
        {
            saltbuf = new byte[passwd.Length];
            Buffer.BlockCopy(passwd, 0, saltbuf, 0, passwd.Length);
        }
        else
        {
            // A partial last block takes 1 derivation round when it holds at least 8 bytes, and
            // 200 otherwise.
            int save_rounds = toSaveRounds(n);
            byte[] block = new FallbackDeriveBytes(passwd, key, save_rounds).GetBytes(blk_sizeof);

            if (count == 1)
            {
                saltbuf = block;
            }
            else
            {
                saltbuf = new byte[blk_sizeof * count];
                // Example: block size 8, 13 input bytes. Then n = 5 and count = 2, the derived
                // block fills bytes 8..15, and the input overwrites bytes 0..12, so only bytes
                // 13..15 keep derived values.
                Buffer.BlockCopy(block, 0, saltbuf, blk_sizeof * (count - 1), blk_sizeof);
            }
            Buffer.BlockCopy(passwd, 0, saltbuf, 0, passwd.Length);
        }
        // Only a multiple of 4 bytes is passed on. For a 10-byte buffer, 8 bytes are encrypted.
        XxteaCipher.Encrypt(saltbuf, 0, saltbuf.Length / 4 * 4, key);

        byte[] hash = new byte[bcrypt.GetKeySize() * count];
        for (int i = 0; i < count; i++)
        {
            bcrypt.TransformBlock(saltbuf, blk_sizeof * i, blk_sizeof, hash, key_len * i, cs);
        }
        return hash;
    }

    private static int toSaveRounds(int n)
    {
        if (n >= 8) return 1;
        return 200;
    }

    public static byte[] ToBytes(object o)
    {
        switch (o)
        {
            case sbyte v1:
                return new byte[] { (byte)v1 };
            case byte v:
                return new byte[] { (byte)v };
            case short v2:
                return toBuf(v2);
            case ushort v3:
                return toBuf(v3);
            case int v4:
                return toBuf(v4);
            case uint v5:
                return toBuf(v5);
            case long v6:
                return toBuf(v6);
            case ulong v7:
                return toBuf(v7);
            // The caller's array is returned as the same instance.
            case byte[] bytes:
                return bytes;
            // The string case must stay before IEnumerable. Otherwise a string would be walked as
            // chars, which have no case and throw.
            case string s:
                return Encoding.Unicode.GetBytes(s);
            case System.Collections.IEnumerable enumerable:
                {
                    MemoryStream ms = new MemoryStream();
                    foreach (object e in enumerable)
                    {
                        byte[] buf = ToBytes(e);
                        ms.Write(buf, 0, buf.Length);
                    }
                    return ms.ToArray();
                }
            // Null also lands here, because type patterns never match null.
            default:
                throw new ArgumentOutOfRangeException("o");
        }
    }

    private static byte[] toBuf(short x)
    {
        return toBuf((ushort)x);
    }

    private static byte[] toBuf(ushort x)
    {
        byte[] buf = new byte[2];
        buf[1] = (byte)(x);
        buf[0] = (byte)(x >> 8);
        return buf;
    }

    private static byte[] toBuf(int x)
    {
        return toBuf((uint)x);
    }

    private static byte[] toBuf(uint x)
    {
        byte[] buf = new byte[4];
        buf[3] = (byte)(x);
        buf[2] = (byte)(x >> 8);
        buf[1] = (byte)(x >> 16);
        buf[0] = (byte)(x >> 24);
        return buf;
    }

    private static byte[] toBuf(long x)
    {
        return toBuf((ulong)x);
    }

    private static byte[] toBuf(ulong x)
    {
        byte[] buf = new byte[8];
        buf[7] = (byte)(x);
        buf[6] = (byte)(x >> 8);
        buf[5] = (byte)(x >> 16);
        buf[4] = (byte)(x >> 24);
        buf[3] = (byte)(x >> 32);
        buf[2] = (byte)(x >> 40);
        buf[1] = (byte)(x >> 48);
        buf[0] = (byte)(x >> 56);
        return buf;
    }

}
