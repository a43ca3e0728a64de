/*
 * Sequential class holding a size, a native handle and a validity flag marshaled as a 4-byte BOOL.
 */
using System;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential)]
public sealed class NativeHandleInfo
{
    public uint size;
    public IntPtr handle;
    [MarshalAs(UnmanagedType.Bool)]
    public bool isValid;
}
