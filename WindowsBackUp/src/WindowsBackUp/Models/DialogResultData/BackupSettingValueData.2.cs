namespace WindowsBackUp.Models.DialogResultData
{
    /// <summary>
    /// 备份计划界面返回的结果集合
    /// </summary>
    public class BackupSettingValueData
    {
        /// <summary>
        /// 计划类型
        /// </summary>
        public int Plan_Type { get; set; }

        /// <summary>
        /// 保留个数
        /// </summary>
        public long Num_Value { get; set; }
    }
}
