using System;

namespace WindowsBackUp.Models.Enums
{
    /// <summary>
    /// Every member has an explicit value, so order does not matter but values must stay unique.
    /// Gaps are left at 25–29, 43–49, 59 and 64–69.
    /// </summary>
    public enum PipeMsgCmd
    {
        None = 0,
        ChangeLetter = 1,   //修改分区盘符
        Delete = 2,         //删除分区
        Format = 3,         //格式化分区
        Create = 4,         //新建分区
        Split = 5,          //分区拆分
        Merge = 6,          //分区合并
        Resize = 7,         //分区大小调整
        Extend = 8,         //分区合并
        Enum = 9,           //扫描分区信息

        StartMigrate = 10,   //启动文件迁移
        StopMigrate = 11,    //停止迁移文件

        MigrateInfo = 12,    //迁移信息
        CompressSize = 13,   //压缩需求空间 10000分

        ProgramOccupy = 14,  //自查占用程序
        
        QueryBackup = 15,    //定制化信息查询

        DiskConvertFormat = 16,
        PrimaryConvertLogical = 17,

        AutoMountPoint = 18,

        DiskCloneSmall = 19,   //磁盘克隆 by 统一资源区
        PartitionClone = 20,   //磁盘克隆分区
        DiskClone = 21,        //磁盘克隆磁盘

        StopClone = 22,
        CloneInfo = 23,        //克隆信息

        SetStartDisk = 24,

        DiskOnline = 30,//磁盘修复操作

        DiskClean = 31,//开机恢复盘

        MultiSystem = 32,

        CheckFileSystemSize = 33,//自检磁盘使用大文件系统。

        DeleteShadowCopy = 34,//删除影子副本

        CalcDiskAutoPreview = 35,//计算自动预览

        PartitionAnalys = 36,//添加磁盘异常检测

        GetVolumeNumber = 37, //获取VOLUME的分区序号

        InitDiskType =  38, // 初始化磁盘类型

        DeleteBitLocker = 39, // 删除BitLocker，数据擦除

        PEStartBurn = 40, // 开启镜像生成

        GetBurnDevice = 41, // 获取可刻录设备

        DestoryBurn = 42, // 销毁刻录

        #region 分区转换   
        /// <summary>
        /// Partition-conversion commands occupy 50–58 and data-recovery commands 60–62.
        /// </summary>
        ScanPartFile = 50,
        CheckPartConvert = 51, // 检查分区转换的空间是否足够
        StopScanPartFile = 52,
        StartConvert = 53, // TSFC压缩
        GetFileInfo = 54,
        MoveLargeFile = 55,
        GetMovedSize = 56,
        GetConvertStatus = 57,
        DestroyConvert = 58,
        #endregion

        #region 数据恢复
        PartDataParse = 60,// 开始解析分区 
        StopDataParse = 61, // 停止解析
        GetDataParseProgress = 62, // 获取解析进度
        #endregion

        #region 升级Win11
        /// <summary>
        /// The Win11 pair is split: UpdateCheck is at 63 and Win11Update at 70.
        /// </summary>
        UpdateCheck = 63, // 升级前检查
        Win11Update = 70, // 执行升级操作
        #endregion
    }
}
