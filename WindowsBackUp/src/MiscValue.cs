/// <summary>
/// Values of the disk restore: the file system the disk service reports for unallocated space,
/// the colon after a drive letter and the environment variable of the temporary folder.
/// </summary>
public static class MiscValue
{
    public const string PhysicSPFileSystem = "unallocated";
    public const string DriveLetterColon = ":";
    public const string TempPath = "TEMP";
}
