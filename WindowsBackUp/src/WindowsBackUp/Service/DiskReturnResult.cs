namespace WindowsBackUp.Service
{
    /// <summary>
    /// 磁盘返回结果
    /// </summary>
    public class DiskReturnResult<T>
    {
        /// <summary>
        /// A new result has Cmd 0, Code 0 and Msg null.
        /// </summary>
        private sbyte cmd;
        private int code;
        private string msg;
        private T data;
        public sbyte Cmd
        {
            get
            {
                return this.cmd;
            }
            set
            {
                this.cmd = value;
            }
        }
        public int Code
        {
            get
            {
                return this.code;
            }
            set
            {
                this.code = value;
            }
        }
        public string Msg
        {
            get
            {
                return this.msg;
            }
            set
            {
                this.msg = value;
            }
        }
        /// <summary>
        /// Data holds default(T) until set, which is null for reference types and zero for numeric
        /// T.
        /// </summary>
        public T Data
        {
            get
            {
                return this.data;
            }
            set
            {
                this.data = value;
            }
        }
    }
}
