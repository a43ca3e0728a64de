using System;

/// <summary>
/// Structs lay out sequentially by default. IntPtr fields are 4 or 8 bytes depending on process
/// bitness.
/// </summary>
public struct OverlappedHeader
{
	public IntPtr Internal;

	public int InternalHigh;

	public IntPtr Offset;

	public IntPtr OffsetHigh;

	public int Flags;

	public int Size;

	public int Reserved;
}
