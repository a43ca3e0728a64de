/// <summary>
/// Extension of a backup image, and the mount point the disk service gives a partition without
/// a drive letter.
/// </summary>
public static class AppHelper
{
    public const string ScopeTaskFileExtPublish = ".tsb";
    public const string ScopeTaskFileSystemTypePublish = "N/A";
}
