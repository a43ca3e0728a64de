/*
 * Removes block padding from decrypted data. Each TransformBlock call decrypts one cipher block
 * through the wrapped FailoverCryptoTransform into a reused buffer. It then checks the padding
 * layout and copies only the bytes after the padding to the caller. Only decrypting transforms are
 * accepted.
 */
using System;
using System.Security.Cryptography;

internal sealed class PaddedTransform : ICipher, IDisposable
{
    private FailoverCryptoTransform _container;
    private byte[] _decodeBuffer;
    private readonly int _cipherBlockSize;
    private readonly int _plainBlockSize;

    public PaddedTransform(FailoverCryptoTransform container)
    {
        if (container == null)
        {
            throw new ArgumentNullException();
        }

        if (container.IsEncrypting())
        {
            throw new NotSupportedException();
        }

        _container = container;
        _decodeBuffer = new byte[container.GetOutputBlockSize()];
        _cipherBlockSize = GetCipherBlockSize();
        _plainBlockSize = GetPlainBlockSize();
    }

    private int GetCipherBlockSize()
    {
        return _container.GetInputBlockSize();
    }

    private int GetPlainBlockSize()
    {
        // Ten bytes of each decrypted block go to the marker byte, at least eight nonzero padding
        // bytes and the zero separator, so this is the most data one block can carry.
        return _container.GetOutputBlockSize() - 10;
    }

    public int GetInputBlockSize()
    {
        return _cipherBlockSize;
    }

    public int GetOutputBlockSize()
    {
        return _plainBlockSize;
    }

    public int TransformBlock(byte[] rgbCipherData, int ibStart, int cbSize, byte[] rgbDstData, int ibDstStart, RandomNumberGenerator random)
    {
        byte[] block = rgbCipherData;
        int blockOffset = ibStart;
        return DecodeBlock(block, blockOffset, cbSize, rgbDstData, ibDstStart, random);
    }

    private int DecodeBlock(byte[] rgbCipherData, int ibStart, int cbSize, byte[] rgbDstData, int ibDstStart, RandomNumberGenerator random)
    {
        int cipherCount = _container.GetOutputBlockSize();
        // Shared by every call, so each decoded block overwrites the previous one.
        byte[] decodedBytes = _decodeBuffer;
        _container.TransformBlock(rgbCipherData, ibStart, cbSize, decodedBytes, 0, random);

        byte paddingFlag = decodedBytes[0];
        bool invalidPadding = paddingFlag != 0x02;
        // The block must begin with 0x02 and have its first zero after index 0 at index 9 or
        // later; the data follows that zero. Example: with a 128-byte block and the zero at index
        // 20, paddingOffset becomes 21 and 107 bytes are copied. With no zero, -1 becomes 0 and
        // the check throws.
        int paddingOffset = DecodePadding(paddingFlag, decodedBytes, 0, cipherCount);
        paddingOffset++;

        if (invalidPadding | (paddingOffset < 10))
        {
            throw new InvalidOperationException(StringResources.eco(1380003874));
        }

        int count = cipherCount - paddingOffset;
        Buffer.BlockCopy(decodedBytes, paddingOffset, rgbDstData, ibDstStart, count);
        return count;
    }

    private static int DecodePadding(byte paddingFlag, byte[] rgbData, int ibData, int cbData)
    {
        for (int index = ibData + 1; index != ibData + cbData; index++)
        {
            if (rgbData[index] == 0x00)
            {
                return index;
            }
        }

        return -1;
    }

    /// <summary>
    /// Disposes the wrapped transform once; later calls do nothing.
    /// </summary>
    public void Dispose()
    {
        if (_container != null)
        {
            _container.Dispose();
            _container = null;
        }
    }
}
