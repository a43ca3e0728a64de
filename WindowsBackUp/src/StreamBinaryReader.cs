using System;
using System.IO;
using System.Text;

/// <summary>
/// Reads values and strings from a StreamBase. Each numeric method uses its own byte layout, so
/// every method must match the writer's layout for that type.
/// </summary>
internal sealed class StreamBinaryReader : IDisposable
{
	private StreamBase stream;

	private byte[] readBuffer;

	private Decoder decoder;

	private byte[] charBytes;

	private char[] singleChar;

	private char[] charBuffer;

	private int maxCharsSize;

	private bool is2BytesPerChar;

	private bool isBufferedStream;

	private byte[] formatBuffer;

	private MemoryStream formatStream;

	private BinaryReader formatReader;

	private StreamBinaryReader(StreamBase input, Encoding encoding)
	{
		if (input == null)
		{
			throw new ArgumentNullException();
		}
		if (encoding == null)
		{
			throw new ArgumentNullException();
		}
		if (!input.CanRead())
		{
			throw new ArgumentException();
		}
		stream = input;
		decoder = encoding.GetDecoder();
		// charBuffer is sized to decode the 128-byte chunks that ReadString reads.
		maxCharsSize = encoding.GetMaxCharCount(128);
		// At least 16 bytes are kept because ReadDecimal fills 16, even when one char needs fewer
		// bytes.
		int num = encoding.GetMaxByteCount(1);
		if (num < 16)
		{
			num = 16;
		}
		readBuffer = new byte[num];
		charBuffer = null;
		charBytes = null;
		// UTF-16 means two bytes per char in the char-reading paths.
		is2BytesPerChar = encoding is UnicodeEncoding;
		// A BufferedSourceStream gets a path that decodes straight from its own buffer.
		isBufferedStream = stream is BufferedSourceStream;
	}

	public StreamBase BaseStream()
	{
		return stream;
	}

	/// <summary>
	/// 关闭 Stream
	/// </summary>
	public void Close()
	{
		Dispose(true);
	}

	/// <summary>
	/// 释放 Stream
	/// </summary>
	private void Dispose(bool disposing)
	{
		if (disposing)
		{
			// The field is cleared before Close, so the reader counts as closed even if Close
			// throws.
			StreamBase baseStream = stream;
			stream = null;
			baseStream?.Close();
		}
		stream = null;
		readBuffer = null;
		decoder = null;
		charBytes = null;
		singleChar = null;
		charBuffer = null;
	}

	void IDisposable.Dispose()
	{
		Dispose(true);
	}

	public int Peek()
	{
		CheckInputAvailable();
		if (!stream.IsOpen())
		{
			return -1;
		}
		// The position is restored after decoding one char, so this needs a seekable stream.
		long position = stream.GetPosition();
		int result = ReadNextChar();
		stream.Seek(position);
		return result;
	}

	public int ReadNextChar()
	{
		CheckInputAvailable();
		return InternalReadOneChar();
	}

	public bool ReadBoolean()
	{
		FillBuffer(1);
		return readBuffer[0] != 0;
	}

	/// <summary>
	/// 读取1个字节数据
	/// </summary>
	public byte ReadByte()
	{
		CheckInputAvailable();
		int num = stream.ReadByte();
		if (num == -1)
		{
			throw new Exception();
		}
		return (byte)num;
	}

	public sbyte ReadSByte()
	{
		FillBuffer(1);
		return (sbyte)readBuffer[0];
	}

	public char ReadChar()
	{
		int num = ReadNextChar();
		if (num == -1)
		{
			throw new Exception();
		}
		return (char)num;
	}

	private static decimal CreateDecimal(int i1, int i2, int i3, int i4)
	{
		// Bit 31 of the flags word is the sign and bits 16–23 are the scale; flags 0x80020000 with
		// a low word of 1234 give -12.34.
		bool negative = (i4 & int.MinValue) != 0;
		byte scale = (byte)(i4 >> 16);
		return new decimal(i1, i2, i3, negative, scale);
	}

	internal static decimal DecimalFromBytes(byte[] buffer)
	{
		// Four little-endian 32-bit words in the order low, mid, high, flags.
		int num = buffer[0] | (buffer[1] << 8) | (buffer[2] << 16) | (buffer[3] << 24);
		int num2 = buffer[4] | (buffer[5] << 8) | (buffer[6] << 16) | (buffer[7] << 24);
		int num3 = buffer[8] | (buffer[9] << 8) | (buffer[10] << 16) | (buffer[11] << 24);
		int num4 = buffer[12] | (buffer[13] << 8) | (buffer[14] << 16) | (buffer[15] << 24);
		return CreateDecimal(num, num2, num3, num4);
	}

	public string ReadString()
	{
		CheckInputAvailable();
		int num = 0;
		// The prefix counts bytes, not chars. A negative prefix throws IOException and zero yields
		// an empty string.
		int num2 = Read7BitEncodedInt();
		if (num2 < 0)
		{
			throw new IOException();
		}
		if (num2 == 0)
		{
			return string.Empty;
		}
		if (charBytes == null)
		{
			charBytes = new byte[128];
		}
		if (charBuffer == null)
		{
			charBuffer = new char[maxCharsSize];
		}
		StringBuilder stringBuilder = null;
		while (true)
		{
			// At most 128 bytes are read per pass, and the decoder carries a split multi-byte
			// sequence into the next pass. The stream ending early throws.
			int num3 = ((num2 - num > 128) ? 128 : (num2 - num));
			int num4 = stream.Read(charBytes, 0, num3);
			if (num4 == 0)
			{
				throw new Exception();
			}
			int chars = decoder.GetChars(charBytes, 0, num4, charBuffer, 0);
			// When the whole string arrives in the first read, it is returned without a
			// StringBuilder.
			if (num == 0 && num4 == num2)
			{
				return new string(charBuffer, 0, chars);
			}
			if (stringBuilder == null)
			{
				stringBuilder = new StringBuilder(num2);
			}
			stringBuilder.Append(charBuffer, 0, chars);
			num += num4;
			if (num >= num2)
			{
				break;
			}
		}
		return stringBuilder.ToString();
	}

	public int ReadCharBuffer(char[] buffer, int index, int count)
	{
		if (buffer == null)
		{
			throw new ArgumentNullException("buffer", "ArgumentNull_Buffer");
		}
		if (index < 0)
		{
			throw new ArgumentOutOfRangeException();
		}
		if (count < 0)
		{
			throw new ArgumentOutOfRangeException();
		}
		if (buffer.Length - index < count)
		{
			throw new ArgumentException();
		}
		CheckInputAvailable();
		return InternalReadChars(buffer, index, count);
	}

	private int InternalReadChars(char[] buffer, int index, int count)
	{
		int num = 0;
		int num2 = 0;
		int num3 = count;
		if (charBytes == null)
		{
			charBytes = new byte[128];
		}
		while (num3 > 0)
		{
			num2 = num3;
			if (is2BytesPerChar)
			{
				// UTF-16 needs two bytes per requested char, and each pass is capped at 128 bytes.
				num2 <<= 1;
			}
			if (num2 > 128)
			{
				num2 = 128;
			}
			if (isBufferedStream)
			{
				BufferedSourceStream obj = (BufferedSourceStream)(object)stream;
				// EmulateRead's result is the byte count decoded from the stream's buffer starting
				// at pos; 0 ends the read.
				int pos = obj.GetPosition();
				num2 = (obj.EmulateRead(num2));
				if (num2 == 0)
				{
					// At stream end this returns the chars read so far, which can be fewer than
					// count.
					return count - num3;
				}
				num = decoder.GetChars(obj.GetBuffer(), pos, num2, buffer, index);
			}
			else
			{
				num2 = (stream.Read(charBytes, 0, num2));
				if (num2 == 0)
				{
					return count - num3;
				}
				num = decoder.GetChars(charBytes, 0, num2, buffer, index);
			}
			num3 -= num;
			index += num;
		}
		return count;
	}

	private int InternalReadOneChar()
	{
		int charsRead = 0;
		int numBytes = 0;
		long position = 0L;
		if (stream.IsOpen())
		{
			position = stream.GetPosition();
		}
		if (charBytes == null)
		{
			charBytes = new byte[128];
		}
		if (singleChar == null)
		{
			singleChar = new char[1];
		}
		// One byte (two for UTF-16) is fed per pass until the decoder completes a char, so
		// multi-byte UTF-8 sequences build up across passes.
		while (charsRead == 0)
		{
			numBytes = is2BytesPerChar ? 2 : 1;
			int value = stream.ReadByte();
			charBytes[0] = (byte)value;
			if (value == -1)
			{
				numBytes = 0;
			}
			if (numBytes == 2)
			{
				value = stream.ReadByte();
				charBytes[1] = (byte)value;
				if (value == -1)
				{
					numBytes = 1;
				}
			}
			if (numBytes == 0)
			{
				return -1;
			}
			try
			{
				charsRead = decoder.GetChars(charBytes, 0, numBytes, singleChar, 0);
			}
			catch
			{
				if (stream.IsOpen())
				{
					// When decoding fails, the stream seeks back to where this call began before
					// rethrowing.
					stream.Seek(position - stream.GetPosition(), SeekOrigin.Current);
				}
				throw;
			}
		}
		return singleChar[0];
	}

	public char[] ReadCharArray(int count)
	{
		CheckInputAvailable();
		if (count < 0)
		{
			throw new ArgumentOutOfRangeException();
		}
		char[] chars = new char[count];
		int readCount = InternalReadChars(chars, 0, count);
		if (readCount != count)
		{
			char[] copy = new char[readCount];
			// BlockCopy counts bytes, hence two per char.
			Buffer.BlockCopy(chars, 0, copy, 0, 2 * readCount);
			chars = copy;
		}
		return chars;
	}

	public int ReadBytesInto(byte[] buffer, int index, int count)
	{
		if (buffer == null)
		{
			throw new ArgumentNullException();
		}
		if (index < 0)
		{
			throw new ArgumentOutOfRangeException();
		}
		if (count < 0)
		{
			throw new ArgumentOutOfRangeException();
		}
		if (buffer.Length - index < count)
		{
			throw new ArgumentException();
		}
		CheckInputAvailable();
		return stream.Read(buffer, index, count);
	}

	private void CheckInputAvailable()
	{
		if (stream == null)
		{
			throw new Exception();
		}
	}

	public byte[] ReadBytes(int count)
	{
		if (count < 0)
		{
			throw new ArgumentOutOfRangeException();
		}
		CheckInputAvailable();
		byte[] result = new byte[count];
		int totalRead = 0;
		do
		{
			// count holds the bytes still missing; on early stream end the loop stops and a
			// shorter array is returned.
			int read = stream.Read(result, totalRead, count);
			if (read == 0)
			{
				break;
			}
			totalRead += read;
			count -= read;
		}
		while (count > 0);
		if (totalRead != result.Length)
		{
			byte[] copy = new byte[totalRead];
			Buffer.BlockCopy(result, 0, copy, 0, totalRead);
			result = copy;
		}
		return result;
	}

	private void FillBuffer(int numBytes)
	{
		CheckInputAvailable();
		int bytesRead = 0;
		int read = 0;
		// A single byte goes through ReadByte; for every size, stream end throws instead of
		// returning partial data.
		if (numBytes == 1)
		{
			read = stream.ReadByte();
			if (read == -1)
			{
				throw new Exception();
			}
			readBuffer[0] = (byte)read;
			return;
		}
		do
		{
			read = stream.Read(readBuffer, bytesRead, numBytes - bytesRead);
			if (read == 0)
			{
				throw new Exception();
			}
			bytesRead += read;
		}
		while (bytesRead < numBytes);
	}

	internal int Read7BitEncodedInt()
	{
		int num = 0;
		int num2 = 0;
		byte b;
		do
		{
			// At most five bytes (shifts 0 to 28) are read, and a sixth continuation byte throws.
			// Bytes 0xAC 0x02 give 300.
			if (num2 == 35)
			{
				throw new FormatException();
			}
			b = ReadByte();
			num |= (b & 0x7F) << num2;
			num2 += 7;
		}
		while ((b & 0x80) != 0);
		return num;
	}

	public int ReadInt32()
	{
		if (isBufferedStream)
		{
			return ((BufferedSourceStream)(object)stream).ReadInt32();
		}
		FillBuffer(4);
		// Byte 0 is the low byte, byte 2 is bits 8–15, byte 1 is bits 16–23 and byte 3 is the top
		// byte; bytes 01 02 03 04 give 0x04020301.
		return (readBuffer[0] | (readBuffer[3] << 24) | (readBuffer[1] << 16) | (readBuffer[2] << 8));
	}

	public uint ReadUInt32()
	{
		FillBuffer(4);
		// This layout differs from ReadInt32: bytes 01 02 03 04 give 0x03040102.
		return (uint)(((readBuffer[3] << 16) | readBuffer[1] | (readBuffer[0] << 8) | (readBuffer[2] << 24)));
	}

	public long ReadInt64()
	{
		FillBuffer(8);
		byte[] array = readBuffer;
		// The low word is b0, b7, b1, b2 from low to high; the high word is b4, b3, b6, b5.
		uint num = (uint)(array[7] << 8 | array[2] << 24 | array[0] | array[1] << 16);
		uint num2 = (uint)(array[5] << 24 | array[6] << 16 | array[4] | array[3] << 8);
		return (long)num2 << 32 | num;
	}

	public ulong ReadUInt64()
	{
		FillBuffer(8);
		byte[] array = readBuffer;
		uint num = (uint)(array[2] << 16 | array[5] << 24 | array[4] << 8 | array[6]);
		uint num2 = (uint)(array[1] << 16 | array[0] | array[7] << 24 | array[3] << 8);
		return ((ulong)num2 << 32) | num;
	}

	public short ReadInt16()
	{
		FillBuffer(2);
		byte[] array = readBuffer;
		// Big-endian: bytes 01 02 give 258.
		return (short)((array[0] << 8) | array[1]);
	}

	public ushort ReadUInt16()
	{
		FillBuffer(2);
		byte[] array = readBuffer;
		return (ushort)(array[1] | (array[0] << 8));
	}

	private byte[] FormatBuffer
	{
		get
		{
			byte[] array = formatBuffer;
			if (array == null)
			{
				array = (formatBuffer = new byte[16]);
			}
			return array;
		}
	}

	public float ReadSingle2()
	{
		FillBuffer(4);
		byte[] array = readBuffer;
		byte[] buffer = FormatBuffer;
		// The bytes are rearranged into the little-endian order that BinaryReader.ReadSingle
		// expects.
		buffer[1] = array[1];
		buffer[3] = array[0];
		buffer[2] = array[2];
		buffer[0] = array[3];
		return SingleFormatBuffer(buffer).ReadSingle();
	}

	public double ReadDouble2()
	{
		FillBuffer(8);
		byte[] array = readBuffer;
		byte[] buffer = FormatBuffer;
		buffer[5] = array[1];
		buffer[2] = array[4];
		buffer[0] = array[2];
		buffer[3] = array[3];
		buffer[7] = array[0];
		buffer[4] = array[6];
		buffer[1] = array[5];
		buffer[6] = array[7];
		return SingleFormatBuffer(buffer).ReadDouble();
	}

	public decimal ReadDecimal()
	{
		FillBuffer(16);
		byte[] array = readBuffer;
		byte[] buffer = FormatBuffer;
		// The bytes are scattered into the low, mid, high, flags word layout that DecimalFromBytes
		// reads.
		buffer[14] = array[11];
		buffer[5] = array[12];
		buffer[7] = array[9];
		buffer[6] = array[1];
		buffer[10] = array[8];
		buffer[11] = array[10];
		buffer[8] = array[3];
		buffer[0] = array[14];
		buffer[4] = array[15];
		buffer[3] = array[13];
		buffer[1] = array[2];
		buffer[2] = array[6];
		buffer[15] = array[7];
		buffer[9] = array[4];
		buffer[12] = array[0];
		buffer[13] = array[5];
		return DecimalFromBytes(buffer);
	}

	private BinaryReader SingleFormatBuffer(byte[] buffer)
	{
		MemoryStream memoryStream = formatStream;
		BinaryReader binaryReader = formatReader;
		if (memoryStream == null)
		{
			MemoryStream memoryStream2 = (formatStream = new MemoryStream(8));
			memoryStream = memoryStream2;
			binaryReader = (formatReader = new BinaryReader(memoryStream));
		}
		else
		{
			// The shared stream is rewound and overwritten on every call, so the returned reader
			// is valid only until the next float or double read.
			binaryReader.BaseStream.Position = 0L;
		}
		memoryStream.Write(buffer, 0, buffer.Length);
		memoryStream.Position = 0L;
		return binaryReader;
	}
}
