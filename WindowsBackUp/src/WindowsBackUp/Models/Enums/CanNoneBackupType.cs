/*
 * The backup kinds disk or partition, files and system, plus None at zero.
 */
namespace WindowsBackUp.Models.Enums
{
    public enum CanNoneBackupType : int
    {
        None = 0,
        DiskPart = 1,
        Files = 2,
        System = 3,
    }
}
