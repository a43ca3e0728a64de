/*
 * Role of a partition: normal, ESP, MSR, unallocated, OEM, WRE or other. The hex values 0x4–0x6
 * are simply 4–6.
 */
namespace WindowsBackUp.Models.Enums
{
    public enum PartitionType
    {
        None = 0,
        Normal = 1,
        ESP = 2,
        MSR = 3,
        Unallocated = 0x4,
        OEM = 0x5,
        WRE = 0x6,
        Other =7
    }
}
