/// <summary>
/// A value type, so assigning it copies, and changing the copy leaves the original as it was.
/// </summary>
internal struct SizeInfo
{
	public int Width;

	public int Height;
}
