namespace WindowsBackUp.Service
{
    /// <summary>
    /// Carries only the disk id, which is null until set.
    /// </summary>
    public class DiskOnlineMsg
    {
        private string disk_id;
        public string Disk_id
        {
            get
            {
                return this.disk_id;
            }
            set
            {
                this.disk_id = value;
            }
        }
    }
}
