namespace WindowsBackUp.Service
{
    public enum TaskStep
    {
        /// <summary>
        /// Values are explicit hex in separate ranges: backup steps 0x01–0x10, partition-table
        /// steps 0x65–0x74, progress steps 0x75–0x77 and FSCS steps 0x12D–0x132. In decimal these
        /// are 1–16, 101–116, 117–119 and 301–306.
        /// </summary>
        UNKNOWN = 0x0,
        //*************备份作业步骤****************
        GET_SOURCE_DISK = 0x01,         //获取原磁盘信息
        SEPARATE_PART = 0x02,           //分解分区
        SET_TARGET_DISK = 0x03,         //设置目标磁盘
        DELETE_REG = 0x04,              //删除注册表项
        COPY_PART_EFI = 0x05,           //复制EFI分区
        COPY_PART_MSR = 0x06,           //复制MSR分区
        COPY_PART_OS = 0x07,            //复制系统分区
        SET_ONLINE_DISK = 0x08,         //热插拔磁盘恢复
        REPAIR_BCD = 0x09,              //修复BCD
        SET_GUID = 0x0a,                //设置GUID

        SHADOWCREATE = 0X0B,
        SHADOWSUCCESS = 0X0C,
        SHADOWFAIL = 0X0D,
        RESIZESTART = 0X0E,
        COPYEND = 0X0F,
        RESIZEEND = 0X10,
       
        //***************分区表操作步骤**************
        CHANGE_LETTER = 0x65,           //更改驱动器号
        DELETE_PART = 0X66,             //删除分区
        FORMAT_PART = 0x67,             //格式化分区
        CREAT_PART = 0x68,              //新建分区
        EDIT_ADJUST = 0X69,             //扩大或者缩小分区
        TARGET_COMPRESS = 0x6A,         //目标盘做压缩
        COMPRESS = 0x6B,                //原始盘做压缩
        TARGET_EXTEND = 0x6C,           //目标盘做扩容
        EXTEND = 0x6D,                  //原始盘做扩容
        TARGET_MOVE = 0x6E,             //目标盘移动
        MOVE = 0x6F,                    //原始盘移动
        REVISE_PART_DATA = 0x70,        //分区表修正
        MOVE_FILE_DATA = 0x71,          //复制扩容/缩小数据
        REPAIR_FILESYS = 0x72,          //修复文件系统UD语言的意思可以看为修理
        CHECKPART = 0x73,               //列表预览分区
        CHECKPARTFILESIZE = 0X74,       //文件修正预览

        //进度条操作步骤
        CONFIGDOWNLOAD = 0x75,          //安装包旧包下载
        /// <summary>
        /// PEDOWNLOAD is 0x76 here but 1 in ProgressStep, and FORMAT_PART and BURNISO differ the
        /// same way, so the two enums cannot be converted into each other by value.
        /// </summary>
        PEDOWNLOAD = 0x76,              //PE包下载旧包
        BURNISO = 0x77,                 //镜像光盘烧录

        //***********转换FSCS压缩步骤**************
        FSCS_SACNFILE = 0x12D,          //扫描
        FSCS_CHECKSIZE = 0x12E,         //检测空间
        FSCS_MOVEFILE = 0x12F,          //搬移文件
        FSCS_CREATE_ROOT = 0x130,       //创建root目录
        FSCS_CREATE_DIR = 0x131,        //创建目录
        FSCS_WRITEBOOT = 0x132,         //写入引导文件
    }
}
