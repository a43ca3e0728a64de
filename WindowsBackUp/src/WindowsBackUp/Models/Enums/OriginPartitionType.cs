/*
 * Raw partition kinds where 16 adds extended and 32 adds LDM. For example, EXTENDED_LDM_DATA 49 =
 * 16 + 32 + 1.
 */
namespace WindowsBackUp.Models.Enums
{
    public enum OriginPartitionType
    {
        UNKNOWN = 0,
        PRIMARY = 1,
        PRIMARY_UNPARTITIONED = 2,
        EXTENDED = 16,
        LOGICAL = 17,
        EXTENDED_UNPARTITIONED = 18,
        LDM_META = 32,
        LDM_DATA = 33,
        LDM_PARTITION = 34,
        LDM_UNPARTITIONED = 35,
        EXTENDED_LDM_META = 48,
        EXTENDED_LDM_DATA = 49,
        EXTENDED_LDM_PARTITION = 50,
        EXTENDED_LDM_UNPARTITIONED = 51,
    }
}
