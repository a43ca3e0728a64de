namespace WindowsBackUp.Models.Enums
{
    /// <summary>
    /// Values are hexadecimal; 0x0 through 0x14 (MAX) are contiguous, and MAXRESERVED jumps to
    /// 0x7F.
    /// </summary>
    public enum InterfaceType
    {
        UNKNOWN = 0x0,
        SCSI = 0x1,
        ATAPI = 0x2,
        ATA = 0x3,
        T1394 = 0x4,
        SSA = 0x5,
        FIBRE = 0x6,
        USB = 0x7,
        RAID = 0x8,
        ISCSI = 0x9,
        SAS = 0xA,
        SATA = 0xB,
        SD = 0xC,
        MMC = 0xD,
        VIRTUAL = 0xE,
        FILEBACKEDVIRTUAL = 0xF,
        SPACES = 0x10,
        NVME = 0x11,
        SCM = 0x12,
        UFS = 0x13,
        MAX = 0x14,
        MAXRESERVED = 0x7F,
    }
}
