/// <summary>
/// Length and Reserved take 8 bytes together, so the ulong counters start 8-aligned.
/// </summary>
public struct MemoryStatistics
{
	public uint Length;

	public uint Reserved;

	public ulong TotalBytes;

	public ulong AvailableBytes;

	public ulong UsedBytes;

	public ulong PeakBytes;

	public ulong ReadBytes;

	public ulong WriteBytes;

	public ulong TransferBytes;
}
