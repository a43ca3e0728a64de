namespace WindowsBackUp.Models.Enums
{
    /// <summary>
    /// No explicit values: MainWindow is 0 and each later page counts up, so reordering renumbers
    /// the pages.
    /// </summary>
    public enum MainWindowViewType
    {
        //主菜单
        MainWindow,
        //创建备份
        CreateBackup,
        //备份任务列表
        BackupTaskList,
        //备份/恢复
        BackupRestoreAllType,
        //系统备份/还原（PE系统
        SystemBackupRestorePE,
        // 备份归档管理
        BackupArchiveManage,
        // 制作救援U盘
        MakeRescueUSBPage,
    }
}
