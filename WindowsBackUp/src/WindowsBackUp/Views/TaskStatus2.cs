/*
 * Task lifecycle states; Ready is zero, so a new TaskExecutionState starts out Ready.
 */
namespace WindowsBackUp.Views
{
    public enum TaskStatus2 : int
    {
        Ready = 0,
        Running = 1,
        Paused = 2,
        Completed = 3,
        Failed = 4,
        Cancelled = 5,
        Deleting = 6,
        BeingCompressed = 7,
    }
}
