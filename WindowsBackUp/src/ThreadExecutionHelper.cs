using System.Runtime.InteropServices;

public static class ThreadExecutionHelper
{
    /// <summary>
    /// Returns the previous execution-state flags, or 0 when the call fails.
    /// </summary>
    [DllImport("kernel32.dll", EntryPoint = "SetThreadExecutionState")]
    private static extern uint SetThreadExecutionState(uint esFlags);
}
