namespace WindowsBackUp.Models
{
    /// <summary>
    /// 通用对话框结果实体对象
    /// </summary>
    public class CommonDialogResult
    {
        /// <summary>
        /// 对话框结果
        /// </summary>
        public bool DialogResult { get; set; }

        /// <summary>
        /// 数据返回结果
        /// </summary>
        public object ResultData { get; set; } = string.Empty;
    }
}
