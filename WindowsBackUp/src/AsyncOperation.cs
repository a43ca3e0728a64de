using System;
using System.Runtime.InteropServices;

/// <summary>
/// The UIntPtr and ulong-sized fields change the class's native size between 32- and 64-bit
/// processes.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
public sealed class AsyncOperation
{
	public long StartTicks;

	public long EndTicks;

	public hw Owner;

	public UIntPtr BufferSize;

	public UIntPtr BufferLength;

	public uint OperationFlags;

	public UIntPtr Context;

	public uint Status;

	public uint Result;
}
