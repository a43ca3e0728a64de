namespace WindowsBackUp.Models.Enums
{
    /// <summary>
    /// Operation of a row of the task log table (BackupTaskLogTable.OperateType), stored as its
    /// integer value.
    /// </summary>
    public enum BackupLogOperateType
    {
    }
}
