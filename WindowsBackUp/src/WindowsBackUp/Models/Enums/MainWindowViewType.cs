/*
 * Selects which page the main window shows.
 */
namespace WindowsBackUp.Models.Enums
{
    /// <summary>
    /// 主窗口视图，枚举
    /// </summary>
    public enum MainWindowViewType
    {
        /// <summary>
        /// Values are implicit: MainWindow is 0 and MakeRescueUSBPage is 6. Inserting a member
        /// renumbers every later one.
        /// </summary>
        MainWindow,
        CreateBackup,//创建备份页面
        BackupTaskList,//系统备份还原主页
        BackupRestoreAllType,//系统备份还原详情页
        SystemBackupRestorePE,//一键重装是系统备份还原详情页
        BackupArchiveManage,//备份档案管理页
        MakeRescueUSBPage,//制作抢救U盘页
    }
}
