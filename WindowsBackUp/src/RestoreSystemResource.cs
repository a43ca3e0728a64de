/// <summary>
/// Fixed texts of the disk restore: the success note stored with the restore log and a log line.
/// </summary>
public static class RestoreSystemResource
{
    public const string PreviewListRestoreSuccess = "还原成功";
    public const string PipeMsgSend1 = "发送还原请求";
}
