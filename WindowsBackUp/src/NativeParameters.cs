using System;
using System.ComponentModel;
using Microsoft.Win32.SafeHandles;
using System.Runtime.InteropServices;

/// <summary>
/// Field order and types define the native memory layout, so reordering, adding or retyping fields
/// changes what native code reads.
/// </summary>
[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
public sealed class NativeParameters
{
    public int Size;
    public IntPtr FirstHandle = IntPtr.Zero;
    public IntPtr SecondHandle = IntPtr.Zero;
    public string Caption;
    public string Text;
    public int Width;
    public int Height;
    public IntPtr Icon;
    public int Style;
    public string Label;
    public int Timeout;
    public string Path;
    public string Filter;
    public int Count;
    /// <summary>
    /// These are two-byte fields. Widening them shifts every field after them.
    /// </summary>
    public Int16 Left;
    public Int16 Top;
    public string Name;
    public IntPtr Owner = IntPtr.Zero;
    public IntPtr Parent = IntPtr.Zero;
    public string Description;
    public IntPtr Context = IntPtr.Zero;
    public int Mode;
    public int Options;
}
