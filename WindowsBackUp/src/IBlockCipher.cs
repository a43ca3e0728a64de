using System.Security.Cryptography;

internal interface IBlockCipher
{
	int GetBlockSize();

	int GetKeySize();

	/// <summary>
	/// The random generator is passed on each call rather than held by the cipher.
	/// </summary>
	int TransformBlock(byte[] input, int inputOffset, int inputCount, byte[] output, int outputOffset, RandomNumberGenerator random);
}
