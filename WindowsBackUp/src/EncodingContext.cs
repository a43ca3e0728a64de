/// <summary>
/// Groups a ByteSource with a current byte and an int position.
/// </summary>
internal sealed class EncodingContext
{
	private byte currentByte;

	private int position;

	private ByteSource source;
}
