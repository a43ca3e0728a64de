/*
 * How the backup list is shown: normal, running, or reached from create backup.
 */
namespace WindowsBackUp.Models.Enums
{
    public enum BackupSystemInvokeType : int
    {
        NormalBackupList = 0,
        ExcuteBackupList = 1,
        FromCreateBackup = 2,
    }
}
