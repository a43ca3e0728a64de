/*
 * Sequential Unicode layout of a find-file result, in which each time and the size are split into
 * 32-bit halves.
 */
using System.IO;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
public struct FindFileData
{
    public FileAttributes attributes;
    public uint creationTimeLow;
    public uint creationTimeHigh;
    public uint lastAccessTimeLow;
    public uint lastAccessTimeHigh;
    public uint lastWriteTimeLow;
    public uint lastWriteTimeHigh;
    /// <summary>
    /// The high half comes first; the size is (fileSizeHigh &lt;&lt; 32) | fileSizeLow, so high 1
    /// and low 0 give 4294967296 bytes.
    /// </summary>
    public uint fileSizeHigh;
    public uint fileSizeLow;
    public uint reserved0;
    public uint reserved1;
    /// <summary>
    /// A fixed inline buffer of 260 characters holds the file name.
    /// </summary>
    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
    public string fileName;
    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 14)]
    public string alternateFileName;
}
