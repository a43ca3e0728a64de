namespace WindowsBackUp.Models.Enums
{
    /// <summary>
    /// Backed by byte, so values must stay within 0 to 255.
    /// </summary>
    public enum TopTipsType:byte
    {
        None = 0,
        Start,           //开始任务
        RefreshDisk,     //抓取磁盘信息
        BackupOpraLoad   //备份操作过渡
    }
}
