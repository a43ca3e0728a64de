internal abstract class ByteSource
{
	/// <summary>
	/// Abstract, so each subclass decides what happens past the end of its data.
	/// </summary>
	public abstract byte NextByte();
}
