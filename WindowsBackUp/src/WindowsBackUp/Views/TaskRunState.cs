namespace WindowsBackUp.Views
{
    /// <summary>
    /// None is 0 and is the default for an unset field.
    /// </summary>
    public enum TaskRunState
    {
        None,
        Excuting,
        AllComplete
    }
}
