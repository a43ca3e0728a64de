/*
 * Backup target: disk (1), files (2) or system (3); zero has no name.
 */
namespace WindowsBackUp.Models.Enums
{
    public enum BackupType : int
    {
        Disk = 1,
        Files = 2,
        System = 3,
    }
}
