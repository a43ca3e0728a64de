using System.Runtime.InteropServices;

/// <summary>
/// Fields marshal in the declared order. Name and Serial use the default ANSI charset, so each
/// takes 32 single-byte characters inline.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
public struct StorageDescriptor
{
	[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
	public string Name;

	public short Version;

	public short Revision;

	public short MajorLevel;

	public short MinorLevel;

	public int Flags;

	public int Attributes;

	/// <summary>
	/// An int, so values cap at 2,147,483,647 in whatever unit the source reports.
	/// </summary>
	public int Capacity;

	public int Cylinders;

	public int Heads;

	public short SectorsPerTrack;

	public short BytesPerSector;

	public short Reserved1;

	public short Reserved2;

	public short Reserved3;

	[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
	public string Serial;

	/// <summary>
	/// The Reserved fields keep later offsets in place and the total size right, so none can be
	/// dropped.
	/// </summary>
	public short Reserved4;

	public int Reserved5;

	public int Reserved6;

	public int Reserved7;

	public int Reserved8;

	public int Reserved9;

	public int Reserved10;

	public int Reserved11;

	public int Reserved12;

	public int Reserved13;

	public int Reserved14;

	public int Reserved15;

	public int Reserved16;

	public int Reserved17;
}
