using WindowsBackUp.Models;
using WindowsBackUp.Models.BackupDataBase;

namespace WindowsBackUp.Manager
{
    /// <summary>
    /// Plain task counters by kind. No setter raises a change notification, and nothing here keeps
    /// TotalTasks equal to the sum of the other three.
    /// </summary>
    public class TaskStatistics
    {
        private int totalTasks;
        private int systemTasks;
        private int fileTasks;
        private int diskTasks;

        public int TotalTasks
        {
            get { return totalTasks; }
            set {
                totalTasks = value;
            }
        }
        public int SystemTasks
        {
            get { return systemTasks; }
            set {
                systemTasks = value;
            }
        }
        public int FileTasks
        {
            get { return fileTasks; }
            set {
                fileTasks = value;
            }
        }
        public int DiskTasks
        {
            get { return diskTasks; }
            set {
                diskTasks = value;
            }
        }
    }
}
