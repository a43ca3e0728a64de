using System;

namespace WindowsBackUp.Models.BackupBindingData
{
    /// <summary>
    /// Plain record of one sample. Speed is stored as given and is not derived from Time or
    /// BackupedSize here.
    /// </summary>
    public class SpeedSample
    {
        private DateTime time;
        public DateTime Time
        {
            get
            {
                return time;
            }
            set
            {
                time = value;
            }
        }

        private long backupedSize;
        public long BackupedSize
        {
            get
            {
                return backupedSize;
            }
            set
            {
                backupedSize = value;
            }
        }

        private double speed;
        public double Speed
        {
            get
            {
                return speed;
            }
            set
            {
                speed = value;
            }
        }
    }
}
