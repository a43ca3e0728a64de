using System.Collections.Generic;
using System.Threading.Tasks;
using WindowsBackUp.Models.BackupBindingData;
using WindowsBackUp.Models.Enums;

/// <summary>
/// Upload of a finished disk backup's description to the quick-restore service. The client has
/// no address of such a service, so nothing is uploaded and the upload reports failure.
/// </summary>
public sealed class MobileBackupManager
{
    public static MobileBackupManager Instance { get; } = new MobileBackupManager();

    private MobileBackupManager()
    {
    }

    public Task<ErrorCode> UploadFileInfo(long documentId, string backupGuid, List<BackupContentDiskInfo> diskInfos)
    {
        AppLogger3.LogWarn($"未上传备份信息（没有上传服务）：文档{documentId}，{backupGuid}，{diskInfos?.Count ?? 0}个磁盘");
        return Task.FromResult(ErrorCode.Failed_Unkonow);
    }
}
