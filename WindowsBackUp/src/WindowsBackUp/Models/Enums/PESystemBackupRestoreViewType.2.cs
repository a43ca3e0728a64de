namespace WindowsBackUp.Models.Enums
{
    /// <summary>
    /// Implicit values from 0, ordered from empty backup through restore success or failure.
    /// </summary>
    public enum PESystemBackupRestoreViewType
    {
        //备份为空
        BackupNotExistImport,
        //读取备份
        BackUpDataReading,
        //系统备份/还原-(选择操作)
        SystemBackupRestoreGuid,
        //系统还原-正在还原
        SystemBackupRestoring,
        //系统还原-还原成功
        SystemBackupRestoreSuccess,
        //系统还原-还原失败
        SystemBackupRestoreFailed,
    }
}
