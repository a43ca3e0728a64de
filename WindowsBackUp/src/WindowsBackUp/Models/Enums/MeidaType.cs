/*
 * Media kind of a disk. The default is REMOVEABLE (0), not UNKNOWN (-1).
 */
namespace WindowsBackUp.Models.Enums
{
    public enum MeidaType
    {
         UNKNOWN = -1,
         REMOVEABLE = 0,
         FIXED = 1,

    }
}
