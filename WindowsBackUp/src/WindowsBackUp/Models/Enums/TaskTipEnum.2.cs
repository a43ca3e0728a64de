namespace WindowsBackUp.Models.Enums
{
    /// <summary>
    /// 任务提示
    /// </summary>
    public enum TaskTipEnum
    {
        /// <summary>
        /// None (0) shows no tip; Start through Success are 1 to 7.
        /// </summary>
        None = 0,//默认，不需要显示；
        Start,//任务开始
        TargetUnEnable,//目标分区不可用
        TargetSpaceUnEnough,//目标空间不足
        TaskCountLimit,//任务个数超过上限
        SourceLayoutChanged,//源磁盘布局发生变化
        Failed,//任务失败
        Success//任务成功
    }
}
