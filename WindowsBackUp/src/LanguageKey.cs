/// <summary>
/// Fixed texts of the backup-creation page: default folder and name parts, size formats, the
/// Windows version names written into a partition's Windows_version, and log lines.
/// FolderIsNull is the empty path returned when no backup folder can be chosen.
/// </summary>
public static class LanguageKey
{
    public const string FolderIsNull = "";
    public const string DefaultSaveBackupFolderName = "Backup\\";
    public const string BackupDefaultNameWithTime = "{0}_{1:yyyyMMddHHmmss}";
    public const string XTB = "{0:F2} TB";
    public const string GB = "{0:F2} GB";
    public const string MB = "{0:F2} MB";
    public const string KB = "{0:F2} KB";
    public const string Size = "{0} B";
    public const string Windows_Vista = "WindowsVista";
    public const string Windows_Seven = "Win7";
    public const string Windows_Eight = "Win8";
    public const string WINDOWS_TEN = "Win10";
    public const string Windows_Eleven = "Win11";
    public const string Windows_DiskIsNull = "没有获取到磁盘信息";
    public const string DefaultBackupFolder = "默认备份存储路径：";
    public const string DefaultSaveBackupDisk = "默认备份存储磁盘：";
    public const string DiskIdle = "，剩余空间：";
    public const string CompatibleDisk = "，符合备份存储条件";
    public const string GainDefaultName = "获取默认备份名称：";
    public const string Exception = "异常：";
}
