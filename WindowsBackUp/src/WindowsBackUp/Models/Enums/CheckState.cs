namespace WindowsBackUp.Models.Enums
{
    /// <summary>
    /// Tick state of a disk or partition in a selection list.
    /// </summary>
    public enum CheckState
    {
        Unchecked = 0,
        Checked = 1,
        Indeterminate = 2,
    }
}
