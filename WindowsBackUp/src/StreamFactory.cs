/*
 * Builds a decrypting stream. The password bytes followed by the Base64-decoded salt form one key
 * buffer, which together with the fixed publicExponent sets up the router inside the padded
 * failover transform. The cache settings are sized to the transform's output block size, and every
 * stream shares the static bufferPool.
 */
using System;
using System.IO;

internal static class StreamFactory
{
    private static readonly ByteBlock publicExponent = ByteBlock.ekg(65537ul);
    private static readonly BufferPool bufferPool = new BufferPool();

    public static Stream DecryptStream(Stream stream, byte[] password, string salt)
    {
        byte[] saltBytes = Convert.FromBase64String(salt);
        byte[] buffer = new byte[password.Length + saltBytes.Length];
        Buffer.BlockCopy(password, 0, buffer, 0, password.Length);
        Buffer.BlockCopy(saltBytes, 0, buffer, password.Length, saltBytes.Length);
        var key = new ByteBlock(1, buffer);
        var router = new DualTargetRouter(false, key, publicExponent);
        var transform = new PaddedTransform(new FailoverCryptoTransform(false, router, false));
        var settings = new CacheSettings();
        settings.epf(transform.GetOutputBlockSize());
        return new DecryptingStream(new TransformStream(stream, transform), settings, bufferPool, false);
    }

}
