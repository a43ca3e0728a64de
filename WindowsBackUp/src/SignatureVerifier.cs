using System;
using System.Collections;
using System.IO;
using System.Threading;

internal static class SignatureVerifier
{
	private static CryptoStreamWrapper _cipher;

	private static bool _initialized;

	private static readonly BigNumber _exponent = BigNumber.FromUInt64(65537ul);

	private static readonly byte[] _modulus = LoadModulus();

	private static readonly object _sync = new object();

	/// <summary>
	/// Double-checked lock. The unlocked read skips locking once the cipher exists. The second
	/// check under the lock stops two threads from building it twice.
	/// </summary>
	private static void EnsureInitialized()
	{
		if (_initialized)
		{
			return;
		}
		object obj = _sync;
		bool lockTaken = false;
		try
		{
			Monitor.Enter(obj, ref lockTaken);
			if (!_initialized)
			{
				BigNumber key = new BigNumber(1, _modulus);
				CopyRequest request = new CopyRequest(false, key, _exponent);
				_cipher = new CryptoStreamWrapper(true, request, false);
				// This flag is set last, after _cipher is assigned.
				_initialized = true;
			}
		}
		finally
		{
			if (lockTaken)
			{
				Monitor.Exit(obj);
			}
		}
	}

	private static byte[] LoadModulus()
	{
		return null;
	}

	/// <summary>
	/// Returns false when expected is null. An empty value is handled by nullMode: 0 returns false,
	/// 1 and 2 throw null exceptions, and any other mode throws ArgumentOutOfRangeException.
	/// </summary>
	public static bool VerifyHash(object value, byte[] expected, ulong seed, int nullMode)
	{
		if (expected == null)
		{
			return false;
		}
		if (IsEmptyValue(value))
		{
			switch (nullMode)
			{
			case 0:
				return false;
			case 1:
				throw new ArgumentNullException(ExecutionGuard.GetString(249322873));
			case 2:
				throw new NullReferenceException(ExecutionGuard.GetString(249322873));
			default:
				throw new ArgumentOutOfRangeException(ExecutionGuard.GetString(249322861));
			}
		}
		EnsureInitialized();
		byte[] actual = ByteConverter.EncryptObject(value, seed, (IBlockCipher)_cipher, null);
		return BytesEqual(expected, actual);
	}

	private static bool BytesEqual(byte[] left, byte[] right)
	{
		// Arrays of different lengths never match. Otherwise the first differing byte ends the
		// loop.
		if (left.Length != right.Length)
		{
			return false;
		}
		for (int i = 0; i < left.Length; i++)
		{
			if (left[i] != right[i])
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Each value's bytes are appended in array order, so reordering values changes the data handed
	/// to the codec.
	/// </summary>
	public static byte[] HashObjects(object[] values, byte[] key, ulong seed)
	{
		if (values == null)
		{
			throw new ArgumentNullException(ExecutionGuard.GetString(249322838));
		}
		if (key == null)
		{
			throw new ArgumentNullException(ExecutionGuard.GetString(249322827));
		}
		byte[] data;
		using (MemoryStream memoryStream = new MemoryStream())
		{
			foreach (object o in values)
			{
				byte[] bytes = ByteConverter.ToBytes(o);
				memoryStream.Write(bytes, 0, bytes.Length);
			}
			data = memoryStream.ToArray();
		}
		BlockCodec codec = new BlockCodec(data, (long)seed);
		return codec.Unpack(key);
	}

	/// <summary>
	/// Strings are not walked as character sequences. An empty collection is not empty here; only
	/// null, or a null element at any nesting depth, counts.
	/// </summary>
	internal static bool IsEmptyValue(object value)
	{
		if (value == null)
		{
			return true;
		}
		if (!(value is string))
		{
			IEnumerable enumerable = value as IEnumerable;
			if (enumerable != null)
			{
				foreach (object current in enumerable)
				{
					if (IsEmptyValue(current))
					{
						return true;
					}
				}
			}
		}
		return false;
	}
}
