using WindowsBackUp.Language.Constant;

namespace WindowsBackUp.Models.Enums
{
    /// <summary>
    /// Values group by the high hex digit: 0x0_ is primary, 0x1_ is extended, 0x2_ is LDM and 0x3_
    /// is LDM inside an extended partition. The low digit numbers the kinds within each group.
    /// </summary>
    public enum OriginPartitionType
    {
        [ErrorDescription(0x00000000, LangKeySet.CP_UNKNOW)]
        UNKNOWN = 0x00000000,

        // 主分区
        [ErrorDescription(0x00000001, LangKeySet.CP_NORMALPRT)]
        PRIMARY = 0x00000001,

        /// <summary>
        /// PRIMARY_UNPARTITIONED shares the normal-partition message key with PRIMARY; every other
        /// member uses CP_UNKNOW.
        /// </summary>
        [ErrorDescription(0x00000002, LangKeySet.CP_NORMALPRT)]
        PRIMARY_UNPARTITIONED = 0x00000002,

        // 扩展分区
        [ErrorDescription(0x00000010, LangKeySet.CP_UNKNOW)]
        EXTENDED = 0x00000010,

        [ErrorDescription(0x00000011, LangKeySet.CP_UNKNOW)]
        LOGICAL = 0x00000011,

        [ErrorDescription(0x00000012, LangKeySet.CP_UNKNOW)]
        EXTENDED_UNPARTITIONED = 0x00000012,

        // LDM分区
        [ErrorDescription(0x00000020, LangKeySet.CP_UNKNOW)]
        LDM_META = 0x00000020,

        [ErrorDescription(0x00000021, LangKeySet.CP_UNKNOW)]
        LDM_DATA = 0x00000021,

        [ErrorDescription(0x00000022, LangKeySet.CP_UNKNOW)]
        LDM_PARTITION = 0x00000022,

        [ErrorDescription(0x00000023, LangKeySet.CP_UNKNOW)]
        LDM_UNPARTITIONED = 0x00000023,

        [ErrorDescription(0x00000030, LangKeySet.CP_UNKNOW)]
        EXTENDED_LDM_META = 0x00000030,

        [ErrorDescription(0x00000031, LangKeySet.CP_UNKNOW)]
        EXTENDED_LDM_DATA = 0x00000031,

        [ErrorDescription(0x00000032, LangKeySet.CP_UNKNOW)]
        EXTENDED_LDM_PARTITION = 0x00000032,

        [ErrorDescription(0x00000033, LangKeySet.CP_UNKNOW)]
        EXTENDED_LDM_UNPARTITIONED = 0x00000033,
    }
}
