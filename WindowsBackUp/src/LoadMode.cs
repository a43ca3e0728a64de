/// <summary>
/// How file-backup sources were added (file dialog, folder dialog, drag and drop, or a list that
/// may hold folders), and the kinds of entries the pre-check counts.
/// </summary>
public enum LoadMode : int
{
    Files = 0,
    Folder = 1,
    Drop = 2,
    IncludeFolder = 3,
    RegisteredErrorType = 4,
    RegisteredWarningType = 5,
    AutoIgnoredType = 6,
}
