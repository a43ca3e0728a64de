/*
 * Backup kind: full (1), incremental (2) or differential (3); no member is zero.
 */
namespace WindowsBackUp.Models.Enums
{
    public enum BackUpAttr : int
    {
        FullBackUp = 1,
        IncrementBackUp = 2,
        DifferBackUp = 3,
    }
}
