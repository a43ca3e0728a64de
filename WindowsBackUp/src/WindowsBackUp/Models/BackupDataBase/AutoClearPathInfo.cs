namespace WindowsBackUp.Models.BackupDataBase
{
    /// <summary>
    /// 自动清除的路径信息
    /// </summary>
    public class AutoClearPathInfo
    {
        /// <summary>
        ///  Id
        /// </summary>
        public long Id { get; set; }
        /// <summary>
        /// 备份任务Id
        /// </summary>
        public long TaskId { get; set; }
        /// <summary>
        /// 待删除的文件夹路径
        /// </summary>
        public string Deleted_Dir_Path { get; set; }
        /// <summary>
        /// 清理状态(0:文件夹不存在 1:正在清理 2:清理成功 3:清理失败)
        /// </summary>
        public int Clear_States { get; set; }
        /// <summary>
        /// 清理方式  0自动 1手动
        /// </summary>
        public int Clear_Type { get; set; }
        /// <summary>
        /// 是否已经删除  0：未删除 1：已删除 ；默认为0
        /// </summary>
        public int IsDeleted { get; set; }

    }
}
