using System.Collections.Generic;
using WindowsBackUp.Models.BackupBindingData;

/// <summary>
/// Links between backup tasks and the usage event sent when a linked backup task ends.
/// </summary>
public static class BackupLogCommon
{
    /// <summary>
    /// The task a backup continues from: an incremental backup (one with a base backup file)
    /// continues the chain of its own task; a full backup continues nothing (-1).
    /// </summary>
    public static long GetLinkedTaskId(long taskId, string baseBackupFilePath, int chainDepth)
    {
        return string.IsNullOrWhiteSpace(baseBackupFilePath) || chainDepth <= 0 ? -1L : taskId;
    }

    /// <summary>
    /// Sends the usage event of a task that ended, with the task it continued from, when the task
    /// has such a link; returns whether it was sent.
    /// </summary>
    public static bool TrySendEventMessage(bool succeeded, BackupTaskModel task, Dictionary<long, long> linkedTaskIds)
    {
        if (task == null || linkedTaskIds == null || !linkedTaskIds.TryGetValue(task.TaskId, out long linkedTaskId))
        {
            return false;
        }
        AppLogger2.LogEvent(UsageEventType.TaskBackup, succeeded ? UiEventType.FinishOSBackup : UiEventType.InnerTaskBackup,
            $"{task.TaskId},{linkedTaskId},{(succeeded ? "Success" : "Fail")}");
        return true;
    }
}
