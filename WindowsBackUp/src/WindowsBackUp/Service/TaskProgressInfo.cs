/*
 * Reports the progress of a running task: bytes done, remaining and total, the current step of the
 * migration task and of the partition task, and a JSON string of bad clusters or errors. The three
 * byte counts are set separately and never recomputed. Current_byte + Remainder_byte equals
 * Total_byte only if the sender keeps it so.
 */
using WindowsBackUp.Models.Enums;
using WindowsBackUp.ViewModels;

namespace WindowsBackUp.Service
{
    /// <summary>
    /// 任务进度信息
    /// </summary>
    public class TaskProgressInfo
    {
        //当前进度完成的字节数
        long current_byte;
        //剩余字节数
        long remainder_byte;
        //总字节数
        long total_byte;
        //迁移任务操作步骤
        TaskStep migration_step;
        //分区任务操作步骤
        TaskStep part_operate_step;
        //坏簇或错误(json形式)
        string badclust_error;

        public long Current_byte
        {
            get
            {
                return current_byte;
            }

            set
            {
                current_byte = value;
            }
        }

        /// <summary>
        /// Example: with Total_byte 1000 and Current_byte 250, a consistent sender sets this to
        /// 750, and the percentage is 250 * 100 / 1000 = 25.
        /// </summary>
        public long Remainder_byte
        {
            get
            {
                return remainder_byte;
            }

            set
            {
                remainder_byte = value;
            }
        }

        public long Total_byte
        {
            get
            {
                return total_byte;
            }

            set
            {
                total_byte = value;
            }
        }

        /// <summary>
        /// Migration and partition steps sit in two fields of the same TaskStep type, so one
        /// message can report both at once.
        /// </summary>
        public TaskStep Migration_step
        {
            get
            {
                return migration_step;
            }

            set
            {
                migration_step = value;
            }
        }

        public TaskStep Part_operate_step
        {
            get
            {
                return part_operate_step;
            }

            set
            {
                part_operate_step = value;
            }
        }

        /// <summary>
        /// Kept as raw JSON text. No parsing happens here, so an empty or null string is passed on
        /// unchanged.
        /// </summary>
        public string Badclust_error
        {
            get
            {
                return badclust_error;
            }

            set
            {
                badclust_error = value;
            }
        }
    }
}
