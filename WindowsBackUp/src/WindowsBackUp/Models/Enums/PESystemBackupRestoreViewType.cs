/*
 * Pages of the PE system backup-restore flow, numbered 0–5 in flow order: import when no backup
 * exists, reading, guide and running. The flow ends on success (4) or failure (5).
 */
namespace WindowsBackUp.Models.Enums
{
    public enum PESystemBackupRestoreViewType
    {
        /// <summary>
        /// 系统备份还原无数据显示导入页面
        /// </summary>
        BackupNotExistImport=0,
        /// <summary>
        /// 正在读取备份数据页面
        /// </summary>
        BackUpDataReading=1,
        /// <summary>
        /// 系统备份还原引导操作页
        /// </summary>
        SystemBackupRestoreGuid=2,
        /// <summary>
        /// 正在进行系统备份还原的状态页
        /// </summary>
        SystemBackupRestoring=3,
        /// <summary>
        /// 系统备份还原成功页
        /// </summary>
        SystemBackupRestoreSuccess=4,
        /// <summary>
        /// 系统备份还原失败页
        /// </summary>
        SystemBackupRestoreFailed=5
    }
}
