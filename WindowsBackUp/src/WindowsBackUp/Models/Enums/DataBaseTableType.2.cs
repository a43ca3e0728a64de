namespace WindowsBackUp.Models.Enums
{
    /// <summary>
    /// Numbered 0 to 5 by position; reordering changes the values.
    /// </summary>
    public enum DataBaseTableType
	{
        BackupTask,
        SuccessDocument,
        BackupSystemTaskInfo,
        BackUpFileTaskInfo,
        BackupDiskOrPartInfo,
        BackupTaskLogInfo
    }
}
