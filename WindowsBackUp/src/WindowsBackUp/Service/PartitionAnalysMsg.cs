namespace WindowsBackUp.Service
{
    using WindowsBackUp.Models.Enums;

    /// <summary>
    /// Volume_id starts null, Block_count starts at 0 and filesystem_type starts at
    /// default(FileSystemType) until set.
    /// </summary>
    public class PartitionAnalysMsg
    {
        private string volume_id;
        private long block_count;
        private FileSystemType type;
        public string Volume_id
        {
            get
            {
                return this.volume_id;
            }
            set
            {
                this.volume_id = value;
            }
        }
        public long Block_count
        {
            get
            {
                return this.block_count;
            }
            set
            {
                this.block_count = value;
            }
        }
        public FileSystemType filesystem_type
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
    }
}
