/*
 * Describes a partition for a file system check: a disk id, a start offset and a size as unsigned
 * 64-bit values, and the file system as a raw int. No enum view is offered, so a FileSystemType
 * value has to be cast to int before it is stored.
 */
namespace WindowsBackUp.Service
{
    public class ChekcFileSystemMsg
    {
        private string disk_id;
        private ulong start_offset;
        private ulong part_size;
        private int filesystem_type;

        public string Disk_id
        {
            get => 
                this.disk_id;
            set => 
                this.disk_id = value;
        }

        public ulong Start_offset
        {
            get => 
                this.start_offset;
            set => 
                this.start_offset = value;
        }

        public ulong Part_size
        {
            get => 
                this.part_size;
            set => 
                this.part_size = value;
        }

        public int Filesystem_type
        {
            get => 
                this.filesystem_type;
            set => 
                this.filesystem_type = value;
        }
    }
}
