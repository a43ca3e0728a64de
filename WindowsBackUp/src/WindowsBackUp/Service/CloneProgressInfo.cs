/*
 * Carries one progress report for a clone run: the bytes cloned so far as a signed long, a drive
 * letter string and a volume shadow status. Each property only reads or writes its private field,
 * with no checks.
 */
namespace WindowsBackUp.Service
{
    using WindowsBackUp.Models.Enums;

    public class CloneProgressInfo
    {
        private long clonedSize;
        private string letter;
        private VolumeShadowStatus volumeShadowStatus;

        public long ClonedSize
        {
            get => 
                this.clonedSize;
            set => 
                this.clonedSize = value;
        }

        public string Letter
        {
            get => 
                this.letter;
            set => 
                this.letter = value;
        }

        public VolumeShadowStatus VolumeshaodwsStatus
        {
            get => 
                this.volumeShadowStatus;
            set => 
                this.volumeShadowStatus = value;
        }
    }
}
