namespace WindowsBackUp.Models.Enums
{
    /// <summary>
    /// UNKNOWN is -1, so HDD is 0 and a default-initialized field reads as HDD, not UNKNOWN.
    /// </summary>
    public enum DiskMediaType
    {
        UNKNOWN = -1,
        HDD,
        SSD,
        SCM,
        FLASH,
        FILE
    }
}
