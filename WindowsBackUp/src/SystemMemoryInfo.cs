/// <summary>
/// Memory snapshot: length, memory load, then total and available physical, page-file and virtual
/// amounts.
/// </summary>
public struct SystemMemoryInfo
{
    public uint length;
    public uint memoryLoad;
    public ulong totalPhysical;
    public ulong availablePhysical;
    public ulong totalPageFile;
    public ulong availablePageFile;
    public ulong totalVirtual;
    public ulong availableVirtual;
    public ulong availableExtendedVirtual;
}
