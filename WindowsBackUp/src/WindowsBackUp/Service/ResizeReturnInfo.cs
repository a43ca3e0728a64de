/*
 * Carries a single result of a resize, the file system type that failed; until it is set it holds
 * default(FileSystemType).
 */
using WindowsBackUp.Models.Enums;

namespace WindowsBackUp.Service
{
    /// <summary>
    /// 磁盘分区大小调整
    /// </summary>
    public class ResizeReturnInfo
    {
        FileSystemType failedFs;

        public FileSystemType failed_fs
        {
            get
            {
                return failedFs;
            }

            set
            {
                failedFs = value;
            }
        }
    }
}
