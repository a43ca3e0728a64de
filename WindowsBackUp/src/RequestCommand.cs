/// <summary>
/// Request word (request_cmd) of a backup or restore request: 1 disk backup, 9 system backup,
/// 4 file backup, 5 file preview (replies with request 6 open the resource folder),
/// 7 file restore.
/// </summary>
public enum RequestCommand : int
{
    DiskBackup = 1,
    SystemBackup = 9,
    FileBackup = 4,
    FilePreview = 5,
    FileRestore = 7,
}
