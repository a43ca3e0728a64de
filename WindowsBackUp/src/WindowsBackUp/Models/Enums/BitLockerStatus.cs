/*
 * BitLocker state: none, unlocked, locked or other, with None as zero.
 */
namespace WindowsBackUp.Models.Enums
{
    public enum BitLockerStatus : int
    {
        None = 0,
        Unlock = 1,
        Lock = 2,
        Else = 3,
        Unknow = 4,
        NotEncrypted = 5,
    }
}
