using WindowsBackUp.Util;
using WindowsBackUp.Models.Disk;
using WindowsBackUp.Models.Enums;
using WindowsBackUp.Language.Constant;

namespace WindowsBackUp.Models.Enums
{
    //任务类型
    public enum ProgressStep
    {
        /// <summary>
        /// PEDOWNLOAD is implicitly 1, between the pinned 0 and 2.
        /// </summary>
        CONFIGDOWNLOAD = 0,
        PEDOWNLOAD,

        //格式化分区
        FORMAT_PART = 2,

        //镜像刻录
        BURNISO = 3
    }
}
