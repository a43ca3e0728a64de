namespace WindowsBackUp.Models.Enums
{
    /// <summary>
    /// 文件备份任务,计划枚举
    /// </summary>
    public enum FileBackupPlanType
    {
        /// <summary>
        /// 无计划
        /// </summary>
        None = 0,
        /// <summary>
        /// 定时计划
        /// </summary>
        Timing = 1,
        /// <summary>
        /// 事件计划
        /// </summary>
        Behavior = 2,

        /// <summary>
        /// 无计划(None 的另一个名字)
        /// </summary>
        NotAuto = None
    }
}
