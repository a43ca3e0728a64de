/// <summary>
/// Size limit (bytes) above which a disk backup that may be uploaded reuses its content guid.
/// </summary>
public static class BackupConstant
{
    public const long BackupFilePostSize = 4L * 1024 * 1024 * 1024;
}
