namespace WindowsBackUp.Models
{
    /// <summary>
    /// 压缩后的大小
    /// </summary>
    public class CompressSizeInfo
    {
        /// <summary>
        /// 压缩卷
        /// </summary>
        public string Volume_id { get; set; }

        /// <summary>
        /// 压缩后的大小
        /// </summary>
        public long Compress_size { get; set; }
    }
}
