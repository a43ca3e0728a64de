/*
 * Kinds of bus a disk can sit on, numbered from 0 to 19.
 */
namespace WindowsBackUp.Models.Enums
{
    public enum InterfaceType
    {
        UNKNOWN = 0,
        SCSI = 1,
        ATAPI = 2,
        ATA = 3,
        T1394 = 4,
        SSA = 5,
        FIBRE = 6,
        USB = 7,
        RAID = 8,
        ISCSI = 9,
        SAS = 10,
        SATA = 11,
        SD = 12,
        MMC = 13,
        VIRTUAL = 14,
        FILEBACKEDVIRTUAL = 15,
        SPACES = 16,
        NVME = 17,
        SCM = 18,
        UFS = 19,
        /// <summary>
        /// MAX (20) is one past UFS (19), and MAXRESERVED (127) lies beyond it.
        /// </summary>
        MAX = 20,
        MAXRESERVED = 127
    }
}
