/*
 * Pairs a Fmt value with a count and a size, each stored and returned without checks.
 */
using System.Runtime.Serialization;

namespace WindowsBackUp.Models.PipeMsgModels
{
    public class  FileBackUpPipeFormatInfo
    {
        #region 成员变量

        private string fmt;
        /// <summary>
        /// Count is an int while Size is a long, so a count above int.MaxValue cannot be held here.
        /// </summary>
        private int count;
        private long size;
        #endregion

        #region 属性

        [DataMember(Name = "fmt")]
        public string Fmt
        {
            get => fmt;
            set => fmt = value;
        }

        [DataMember(Name = "count")]
        public int Count
        {
            get => count;
            set => count = value;
        }

        [DataMember(Name = "size")]
        public long Size
        {
            get => size;
            set => size = value;
        }

        #endregion
    }
}
