namespace WindowsBackUp.Models.Enums
{
    /// <summary>
    /// FileRestore 通知类型
    /// </summary>
    public enum FileRestoreToastType
    {
        /// <summary>
        /// 警告类（对应 UOS: Warning）
        /// </summary>
        Warning,
        /// <summary>
        /// 成功类（对应 UOS: Success）
        /// </summary>
        Success,
        /// <summary>
        /// 失败类（对应 UOS: Failure）
        /// </summary>
        Failure
    }
}
