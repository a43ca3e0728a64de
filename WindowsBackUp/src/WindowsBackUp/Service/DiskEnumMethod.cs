namespace WindowsBackUp.Service
{
    /// <summary>
    /// 枚举磁盘
    /// </summary>
    public class DiskEnumMethod
    {
        private sbyte cmd;
        /// <summary>
        /// A new request already carries Enum_type 1 and Serial_type 2, while Cmd starts at 0.
        /// Overwrite them only on purpose.
        /// </summary>
        private sbyte type = 1;
        private sbyte serial_type = 2;
        /// <summary>
        /// Both inclusion flags default to false until a caller turns them on.
        /// </summary>
        private bool contain_lost;
        private bool contain_other;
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
        public sbyte Enum_type
        {
            get
            {
                return this.type;
            }
            set
            {
                this.type = value;
            }
        }
        public sbyte Serial_type
        {
            get
            {
                return this.serial_type;
            }
            set
            {
                this.serial_type = value;
            }
        }
        public bool Is_contain_lost
        {
            get
            {
                return this.contain_lost;
            }
            set
            {
                this.contain_lost = value;
            }
        }
        public bool Is_contain_other
        {
            get
            {
                return this.contain_other;
            }
            set
            {
                this.contain_other = value;
            }
        }
    }
}
