/*
 * Firmware kind: UEFI is zero and therefore the default, and BIOS is one.
 */
namespace WindowsBackUp.Models.Enums
{
    public enum BiosType : int
    {
        UEFI = 0,
        BIOS = 1,
    }
}
