using System.Runtime.Serialization;

namespace WindowsBackUp.Models.PipeMsgModels
{
    /// <summary>
    /// One bucket of file-size statistics: fmt names the size class, count is how many files fall
    /// in it, and size is their combined total.
    /// </summary>
    public class FileBackUpPipeFormatInfo
    {
        /// <summary>
        /// 文件大小标准
        /// </summary>
        [DataMember(Name = "fmt")]
        public string Fmt
        {
            get { return fmt; }
            set { fmt = value; }
        }
        /// <summary>
        /// 文件统计个数
        /// </summary>
        [DataMember(Name = "count")]
        public int Count
        {
            get { return count; }
            set { count = value; }
        }
        /// <summary>
        /// 所有文件总大小
        /// </summary>
        [DataMember(Name = "size")]
        public long Size
        {
            get { return size; }
            set { size = value; }
        }
        private string fmt;
        private int count;
        /// <summary>
        /// A long, so totals beyond the int range fit, unlike count.
        /// </summary>
        private long size;
    }
}
