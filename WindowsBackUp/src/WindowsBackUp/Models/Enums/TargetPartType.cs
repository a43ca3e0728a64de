/*
 * Kind of target partition, from main and logical to EFI, MSR and WRE, with None as default.
 */
namespace WindowsBackUp.Models.Enums
{
    public enum TargetPartType
    {
        None = 0,
        MainPart = 1,
        LogicalPart = 2,
        BaseDataPart = 3,
        EFI = 4,
        MSR = 5,
        WRE = 6,
        ExtendPart = 7,
    }
}
