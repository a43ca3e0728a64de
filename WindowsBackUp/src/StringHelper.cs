/// <summary>
/// Fixed texts of the archive-management page: the open-file filter of backup images and the
/// mount point the disk service gives a partition without a drive letter.
/// </summary>
public static class StringHelper
{
    public const string UI_Backup_Import_Filter = "备份镜像文件(*.bsb)|*.bsb";
    public const string TDK_Backup_System_Local_Disk = "N/A";
}
