/*
 * Carries the settings for writing a boot disk: the physical device number, the image path,
 * integer codes for boot type, partition table type, target type and file system, and the cluster
 * size. Three of these have preset values that stay in force unless a caller overrides them. The
 * remaining integers start at 0 and the path at null.
 */
namespace WindowsBackUp.Service
{
    /// <summary>
    /// 启动盘制作所需参数
    /// </summary>
    public class StartBurnMsg
    {
        //物理设备编号
        int device_num;
        //镜像路径
        string image_path;
        //启动类型
        int boot_type = 3;
        //目标磁盘分区类型
        int patition_type;
        //目标磁盘类型
        int target_type;
        //文件系统类型
        int fs_type = 1;
        //簇大小
        int cluster_size = 32 * 1024;

        public int Device_num
        {
            get
            {
                return device_num;
            }

            set
            {
                device_num = value;
            }
        }

        public string Image_path
        {
            get
            {
                return image_path;
            }

            set
            {
                image_path = value;
            }
        }

        public int Boot_type
        {
            get
            {
                return boot_type;
            }

            set
            {
                boot_type = value;
            }
        }

        /// <summary>
        /// The name is spelled Patition_type and callers must use it that way; it starts at 0
        /// unless set.
        /// </summary>
        public int Patition_type
        {
            get
            {
                return patition_type;
            }

            set
            {
                patition_type = value;
            }
        }

        public int Target_type
        {
            get
            {
                return target_type;
            }

            set
            {
                target_type = value;
            }
        }

        public int Fs_type
        {
            get
            {
                return fs_type;
            }

            set
            {
                fs_type = value;
            }
        }

        /// <summary>
        /// Any int is accepted here, including 0 or a negative value, with no check.
        /// </summary>
        public int Cluster_size
        {
            get
            {
                return cluster_size;
            }

            set
            {
                cluster_size = value;
            }
        }
    }
}
