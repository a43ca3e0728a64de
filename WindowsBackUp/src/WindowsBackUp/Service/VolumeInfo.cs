/*
 * Describes one partition by its volume ID string, its index and its free space, all plain stored
 * values with no checks.
 */
using WindowsBackUp.Models.Enums;

namespace WindowsBackUp.Service
{
    //磁盘分区信息
    /// <summary>
    /// 磁盘分区信息
    /// </summary>
    public class VolumeInfo
    {
        //磁盘分区Id
        string volume_id;
        //分区索引
        int part_index;
        //分区剩余空间
        double free_space;

        public string Volume_id
        {
            get
            {
                return volume_id;
            }

            set
            {
                volume_id = value;
            }
        }

        /// <summary>
        /// An int index kept separate from the string Volume_id; it defaults to 0.
        /// </summary>
        public int Part_index
        {
            get
            {
                return part_index;
            }

            set
            {
                part_index = value;
            }
        }

        /// <summary>
        /// Free space is a double that starts at 0, so an object that is never filled reports no
        /// free space.
        /// </summary>
        public double Free_space
        {
            get
            {
                return free_space;
            }

            set
            {
                free_space = value;
            }
        }
    }
}
