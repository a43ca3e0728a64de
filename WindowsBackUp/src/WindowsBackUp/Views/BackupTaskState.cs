namespace WindowsBackUp.Views
{
    /// <summary>
    /// Ready is 0, so new TaskExecutionState objects start as Ready.
    /// </summary>
    public enum BackupTaskState
    {
        Ready,
        Running,
        Paused,
        Completed,
        Failed,
        Cancelled
    }
}
