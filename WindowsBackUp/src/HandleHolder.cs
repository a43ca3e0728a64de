using System;
using System.Runtime.InteropServices;

/// <summary>
/// Declared as a class, so it marshals by reference with fields in the declared order.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
public sealed class HandleHolder
{
	public uint Size;

	public IntPtr Handle;

	/// <summary>
	/// Marshalled as a 4-byte Win32 BOOL rather than a 1-byte value.
	/// </summary>
	[MarshalAs(UnmanagedType.Bool)]
	public bool IsOwned;
}
