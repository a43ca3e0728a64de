/*
 * Names the file system, or the special partition kind, found on a volume: Microsoft and Apple
 * hidden partitions, NTFS, FAT, exFAT, ext and ReFS.
 */
namespace WindowsBackUp.Models.Enums
{
    /// <summary>
    /// Values below zero (-3 to -1) are special partitions, not readable file systems. A test of
    /// value &gt; 0 picks HFS (1) through REFS (11). UNKNOWN (0) is default(FileSystemType), and
    /// its summary also covers MBR media types and the MSR partition.
    /// </summary>
    public enum FileSystemType
    {
        /// <summary>
        /// 微软的系统分区、部分微软分区、恢复分区
        /// </summary>
        MICROSOFT = -3,

        /// <summary>
        /// 系统分区
        /// </summary>
        SYSTEM_HIDE = -2,

        /// <summary>
        /// 苹果的隐藏分区
        /// </summary>
        CORE_STORAGE = -1,

        /// <summary>
        /// 1.mbr格式磁盘的介质类型
        /// 2.GPT格式的磁盘系统分区 MSR分区
        /// </summary>
        UNKNOWN = 0,


        /// <summary>
        /// 苹果文件系统类型，Hierarchical File System (HFS)
        /// </summary>
        HFS = 1,

        /// <summary>
        /// 苹果文件系统类型，Apple File System (APFS)
        /// </summary>
        APFS = 2,

        /// <summary>
        /// New Technology File System (NTFS)
        /// </summary>
        NTFS = 3,

        /// <summary>
        /// File Allocation Table (FAT), 12-bit cluster numbers
        /// </summary>
        FAT12 = 4,

        /// <summary>
        /// File Allocation Table (FAT), 16-bit cluster numbers
        /// </summary>
        FAT16 = 5,

        /// <summary>
        /// File Allocation Table (FAT), 32-bit cluster numbers
        /// </summary>
        FAT32 = 6,

        /// <summary>
        /// Extended File Allocation Table (exFAT), a Microsoft file system optimized for flash memory such as USB flash drives and SD cards.
        /// </summary>
        exFAT = 7,

        /// <summary>
        /// EXT (extended file system), the first extension of the Linux file system
        /// </summary>
        EXT2 = 8,

        /// <summary>
        /// EXT3 (extended file system, version 3)
        /// </summary>
        EXT3 = 9,

        /// <summary>
        /// EXT4 (extended file system, version 4)
        /// </summary>
        EXT4 = 10,

        /// <summary>
        /// ReFS (Resilient File System)
        /// </summary>
        REFS = 11
    }
}
