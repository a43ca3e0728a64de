/// <summary>
/// Extension of a backup image, the mount point the disk service gives a partition without
/// a drive letter, and the image name of a task's target folder.
/// </summary>
public static class AppHelper
{
    public const string ScopeTaskFileExtPublish = ".bsb";
    public const string ScopeTaskFileSystemTypePublish = "N/A";

    /// <summary>
    /// The image of a disk or system task is written as &lt;target folder&gt;\&lt;folder name&gt; plus the
    /// extension, so its name is the target folder's own name.
    /// </summary>
    public static string GetCurComputerName(this string targetDirPath)
    {
        return System.IO.Path.GetFileName(targetDirPath.TrimEnd(System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar));
    }
}
