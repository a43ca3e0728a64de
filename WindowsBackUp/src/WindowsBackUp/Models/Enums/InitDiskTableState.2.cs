using WindowsBackUp.Language.Constant;

namespace WindowsBackUp.Models.Enums
{
    /// <summary>
    /// Shares the RAW, GPT and MBR values with PartitionTableType and adds NONE at -1.
    /// </summary>
    public enum InitDiskTableState
    {
        [ErrorDescription(-1, LangKeySet.FAILED_UNKONW)]
        NONE = -1,
        [ErrorDescription(0, LangKeySet.RAW)]
        RAW = 0,
        [ErrorDescription(1, LangKeySet.GPT)]
        GPT = 1,
        [ErrorDescription(2, LangKeySet.MBR)]
        MBR = 2
    }
}
