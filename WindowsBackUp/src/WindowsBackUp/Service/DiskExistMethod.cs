namespace WindowsBackUp.Service
{
    using WindowsBackUp.Models;

    /// <summary>
    /// 判断磁盘是否存在
    /// </summary>
    public class DiskExistMethod
    {
        /// <summary>
        /// Cmd defaults to 1 here, unlike DiskEnumMethod, where it starts at 0.
        /// </summary>
        private sbyte cmd = 1;
        private DiskInfo disk_info;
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
        public DiskInfo Disk_info
        {
            get
            {
                return this.disk_info;
            }
            set
            {
                this.disk_info = value;
            }
        }
    }
}
