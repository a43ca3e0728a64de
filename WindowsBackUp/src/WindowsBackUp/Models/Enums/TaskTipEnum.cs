/*
 * Task tip states: start, reasons a task cannot run, then failure or success.
 */
namespace WindowsBackUp.Models.Enums
{
    public enum TaskTipEnum
    {
        None = 0,
        Start = 1,
        TargetUnEnable = 2,
        TargetSpaceUnEnough = 3,
        TaskCountLimit = 4,
        SourceLayoutChanged = 5,
        Failed = 6,
        Success = 7
    }
}
