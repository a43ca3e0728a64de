using System;
using WindowsBackUp.Helper;

/// <summary>
/// RECT is embedded inline as 16 bytes. The IntPtr fields make the size depend on bitness.
/// </summary>
public struct NativeWindowEvent
{
	public int Type;

	public IntPtr Handle;

	public uint EventFlags;

	public uint Data;

	public RECT Bounds;

	public IntPtr Extra;
}
