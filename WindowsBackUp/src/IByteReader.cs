using System;

internal interface IByteReader : IDisposable
{
	void ReadByte(int index, out byte value);

	/// <summary>
	/// value is passed by ref, so the callee may change the caller's variable.
	/// </summary>
	void WriteByte(int index, ref byte value);
}
