/*
 * Window record: size, handle, flags, show command, RECT bounds and owner handle.
 */
using System;
using WindowsBackUp.Helper;

public struct NativeWindowInfo
{
    public int size;
    public IntPtr handle;
    public uint windowFlags;
    public uint showCommand;
    public RECT bounds;
    public IntPtr owner;
}
