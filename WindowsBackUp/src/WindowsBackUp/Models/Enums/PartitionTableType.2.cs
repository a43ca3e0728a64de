using WindowsBackUp.Language.Constant;

namespace WindowsBackUp.Models.Enums
{
    /// <summary>
    /// 0 is RAW, so an uninitialized value reads as a raw disk.
    /// </summary>
    public enum PartitionTableType
    {
        [ErrorDescription(0, LangKeySet.RAW)]
        RAW = 0,
        [ErrorDescription(1, LangKeySet.GPT)]
        GPT = 1,
        [ErrorDescription(2, LangKeySet.MBR)]
        MBR = 2,
        Unknown = 3,
    }
}
