/// <summary>
/// Which management area opens: settings, tasks, archives or other; Settings is zero.
/// </summary>
public enum ManageEntryPoint : int
{
    Settings = 0,
    Task = 1,
    Archive = 2,
    Else = 3,
}
