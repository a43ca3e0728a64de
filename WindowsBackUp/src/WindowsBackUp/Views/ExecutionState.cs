/*
 * Three execution phases: idle, running or all complete; None is zero and the default.
 */
namespace WindowsBackUp.Views
{
    public enum ExecutionState : int
    {
        None = 0,
        Excuting = 1,
        AllComplete = 2,
        ErrorException = 3,
    }
}
