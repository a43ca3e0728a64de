/*
 * A plain data class whose public fields are marshalled to native code in declaration order, with
 * strings following CharSet.Auto. Reordering, adding or removing fields changes the native layout.
 */
using System;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
public sealed class NativeInfoStruct
{
    public int Size;
    public IntPtr ParentHandle = IntPtr.Zero;
    public IntPtr ModuleHandle = IntPtr.Zero;
    public string Title;
    public string Description;
    public int Flags;
    public int Reserved;
    public IntPtr IconHandle;
    public int Count;
    public string Path;
    public int Order;
    public string Name;
    public string Caption;
    public int Style;
    public short Width;
    public short Height;
    public string Text;
    public IntPtr Context = IntPtr.Zero;
    public IntPtr Instance = IntPtr.Zero;
    public string Label;
    public IntPtr Data = IntPtr.Zero;
    public int Index;
    public int Extra;
}
