/*
 * Holds two flags, Is_backup and Is_first, as plain pass-through fields. A new message has both
 * set to false.
 */
namespace WindowsBackUp.Service
{
    public class BackupMsg
    {
        private bool is_backup;
        private bool is_first;

        public bool Is_backup
        {
            get => 
                this.is_backup;
            set => 
                this.is_backup = value;
        }

        public bool Is_first
        {
            get => 
                this.is_first;
            set => 
                this.is_first = value;
        }
    }
}
