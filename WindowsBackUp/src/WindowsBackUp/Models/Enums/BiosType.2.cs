namespace WindowsBackUp.Models.Enums
{
    public enum BiosType
	{
        /// <summary>
        /// UEFI is 0, so an unset value reads as UEFI.
        /// </summary>
        UEFI,
        BIOS
    }
}
