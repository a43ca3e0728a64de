namespace WindowsBackUp.Models.Enums
{
    /// <summary>
    /// None is 0 and the default value; Else is 3.
    /// </summary>
    public enum BitLockerStatus
    {
        None,
        Unlock,
        Lock,
        Else
    }
}
