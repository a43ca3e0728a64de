using System.IO;
using System.Runtime.InteropServices;

/// <summary>
/// Laid out for the Unicode find-file API. The name fields are inline arrays of 260 and 14 UTF-16
/// characters.
/// </summary>
[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
public struct FindFileData
{
	public FileAttributes Attributes;

	public uint CreationTimeLow;

	public uint CreationTimeHigh;

	public uint LastAccessTimeLow;

	public uint LastAccessTimeHigh;

	public uint LastWriteTimeLow;

	public uint LastWriteTimeHigh;

	/// <summary>
	/// The full size is FileSizeHigh * 2^32 + FileSizeLow. For example, high 1 and low 5 give
	/// 4294967301.
	/// </summary>
	public uint FileSizeHigh;

	public uint FileSizeLow;

	public uint Reserved0;

	public uint Reserved1;

	[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
	public string FileName;

	[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 14)]
	public string AlternateFileName;
}
