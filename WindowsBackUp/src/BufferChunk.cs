using System;

/// <summary>
/// A class with public mutable fields, so every holder of a chunk shares the same one.
/// </summary>
internal sealed class BufferChunk
{
	public byte[] Data;

	public int Offset;

	public int Length;

	public DateTime Timestamp;
}
