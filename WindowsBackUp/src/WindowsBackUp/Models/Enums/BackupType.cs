/*
 * Backup target: disk (1), files (2) or system (3), then full (4) and incremental (5); zero has no
 * name.
 */
namespace WindowsBackUp.Models.Enums
{
    public enum BackupType : int
    {
        Disk = 1,
        Files = 2,
        System = 3,
        Full = 4,
        Incremental = 5,
    }
}
