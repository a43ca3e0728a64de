/// <summary>
/// Application resource keys of the page workspaces.
/// </summary>
public static class WorkSpace
{
    public const string NavigationID_FileRestore = "FileRestore";
}
