/*
 * Seven backup job states, from queued through running to final outcomes; Queued is zero and the
 * default.
 */
namespace WindowsBackUp.Views
{
    public enum BackupJobStatus : int
    {
        Queued = 0,
        Running = 1,
        Paused = 2,
        Stopping = 3,
        Succeeded = 4,
        Failed = 5,
        Cancelled = 6,
    }
}
