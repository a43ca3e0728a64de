/*
 * Flat value layout that describes a disk: model name, identifiers, capacity, block and sector
 * counts and sizes, cylinder, head and sector geometry, partition count, firmware, status and
 * transfer limits, then ten reserved ints.
 */
using System.Runtime.InteropServices;

public struct DiskGeometryInfo
{
    /// <summary>
    /// Both strings are fixed inline buffers of 32 characters, so the struct always has the same
    /// marshaled size.
    /// </summary>
    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
    public string modelName;
    public short vendorId;
    public short productId;
    public short revision;
    public short serialNumber;
    public int capacity;
    public int blockCount;
    public int blockSize;
    public int sectorCount;
    public int sectorSize;
    public short cylinders;
    public short heads;
    public short sectorsPerTrack;
    public short tracksPerCylinder;
    public short partitions;
    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
    public string firmwareVersion;
    public short status;
    public int timeout;
    public int maxTransfer;
    public int alignment;
    public int reserved0;
    public int reserved1;
    public int reserved2;
    public int reserved3;
    public int reserved4;
    public int reserved5;
    public int reserved6;
    public int reserved7;
    public int reserved8;
    public int reserved9;
}
