namespace WindowsBackUp.Models.Enums
{
    /// <summary>
    /// UnKnown is 0, so an unset value reads as unknown.
    /// </summary>
    public enum NativePartitionType
    {
        UnKnown = 0,
        Primary = 1,
        Logical = 2,
        Extend = 3
    }
}
