/*
 * Numbers every disk-work command by group. Partition edits are 1–9, migration, sizing and letter
 * assignment 10–18, and cloning 19–24. Disk state and analysis are 30–39, and writing system media
 * is 40–42. Partition scanning and format conversion are 50–58, package parsing and update checks
 * 60–63, and a Windows 11 update is 70. Long jobs come as start, progress and stop commands.
 * Examples are StartMigrate (10), StopMigrate (11) and MigrateInfo (12), or ScanPartFile (50) and
 * StopScanPartFile (52).
 */
using System;

namespace WindowsBackUp.Models.Enums
{
    /// <summary>
    /// Numbers are explicit and leave gaps at 25–29, 43–49, 59 and 64–69, where no name exists. A
    /// new command needs a free number, because moving an existing one changes what that integer
    /// means. StartMigrate's summary requires the partition to be formatted already.
    /// </summary>
    public enum PipeMsgCmd
    {
        /// <summary>
        /// None (0) is the default, so an unset command names no operation. QueryBackup's summary
        /// says the file name it checks carries no type prefix.
        /// </summary>
        None = 0,

        /// <summary>
        /// 调整盘号
        /// </summary>
        ChangeLetter = 1,

        /// <summary>
        /// 删除分区
        /// </summary>
        Delete = 2,

        /// <summary>
        /// 格式化分区
        /// </summary>
        Format = 3,

        /// <summary>
        /// 新建分区
        /// </summary>
        Create = 4,

        /// <summary>
        /// 分割
        /// </summary>
        Split = 5,

        /// <summary>
        /// 合并
        /// </summary>
        Merge = 6,

        /// <summary>
        /// 扩缩容
        /// </summary>
        Resize = 7,

        /// <summary>
        /// 扩容
        /// </summary>
        Extend = 8,

        /// <summary>
        ///  枚举磁盘和分区
        /// </summary>
        Enum = 9,

        /// <summary>
        ///  调整分区大小 开始
        ///  必须格式化过
        /// 用于全盘备份缩减 磁盘迁移
        /// </summary>
        StartMigrate = 10,

        /// <summary>
        ///  停止调整分区大小
        /// </summary>
        StopMigrate= 11,

        /// <summary>
        ///  获取调整分区大小的详细信息
        /// </summary>
        MigrateInfo = 12,

        /// <summary>
        /// 压缩空间，全盘备份时用于输入输出预估和输出分区配置
        /// </summary>
        CompressSize= 13,

        /// <summary>
        /// 程序冲突 枚举进程并杀死进程
        /// </summary>
        ProgramOccupy = 14,

        /// <summary>
        ///分区备份时,选择性备份 查询数据校验
        /// 文件名不包括类型前缀
        /// 
        /// </summary>
        QueryBackup=15,

        /// <summary>
        /// 调整磁盘格式
        /// </summary>
        DiskConvertFormat=16,

        /// <summary>
        /// 转换主逻辑分区
        /// </summary>
        PrimaryConvertLogical = 17,

        /// <summary>
        /// 自动为分区分配盘符
        /// </summary>
        AutoMountPoint=18,

        /// <summary>
        /// 分区调整大小克隆 开始
        /// 用于全盘克隆缩减 磁盘迁移
        /// </summary>
        DiskCloneSmall = 19,

        /// <summary>
        /// 分区克隆
        /// </summary>
        PartitionClone = 20,

        /// <summary>
        /// 整盘克隆
        /// </summary>
        DiskClone = 21,

        /// <summary>
        /// 停止克隆
        /// </summary>
        StopClone = 22,

        /// <summary>
        /// 获取克隆相关信息
        /// </summary>
        CloneInfo = 23,

        /// <summary>
        /// 设置启动盘
        /// </summary>
        SetStartDisk = 24,

        /// <summary>
        /// 磁盘联机
        /// </summary>
        DiskOnline = 30,

        /// <summary>
        /// 磁盘清理
        /// </summary>
        DiskClean = 31,

        /// <summary>
        /// 多系统
        /// </summary>
        MultiSystem = 32,

        /// <summary>
        /// 分区检测文件系统实际使用空间
        /// </summary>
        CheckFileSystemSize = 33,
        /// <summary>
        /// 删除卷影副本
        /// </summary>
        DeleteShadowCopy = 34,
        /// <summary>
        /// 计算磁盘,分区过多自动预览
        /// </summary>
        CalcDiskAutoPreview = 35,

        /// <summary>
        /// 分区查询
        /// </summary>
        PartitionAnalys = 36,
        /// <summary>
        /// 获取Volume number
        /// </summary>
        GetVolumeNumber = 37,
        /// <summary>
        /// 初始化磁盘类型
        /// </summary>
        InitDiskType = 38,
        /// <summary>
        /// 解除bitlocker
        /// </summary>
        DeleteBitLocker = 39,

        /// <summary>
        /// 开始本次刻录
        /// </summary>
        PEStartBurn = 40,

        /// <summary>
        /// 获取刻录可存储设备
        /// </summary>
        GetBurnDevice = 41,

        /// <summary>
        /// 系统制作销毁中间数据
        /// </summary>
        DestoryBurn = 42,

        /// <summary>
        /// 扫描n_data分区
        /// </summary>
        ScanPartFile = 50,

        /// <summary>
        /// 检测分区可否转换格式
        /// </summary>
        CheckPartConvert = 51,

        /// <summary>
        /// 停止扫描任务
        /// </summary>
        StopScanPartFile = 52,

        /// <summary>
        /// 开始格式转换 创建空表
        /// </summary>
        StartConvert = 53,

        /// <summary>
        /// 获取文件基本信息
        /// </summary>
        GetFileInfo = 54,

        /// <summary>
        /// 移动大文件
        /// </summary>
        MoveLargeFile = 55,

        /// <summary>
        /// 获取移动文件进度
        /// </summary>
        GetMovedSize = 56,

        /// <summary>
        /// 获取分区转换进度
        /// </summary>
        GetConvertStatus = 57,

        /// <summary>
        /// 抛弃空间
        /// </summary>
        DestroyConvert = 58,

        /// <summary>
        /// 分区安装包解析
        /// </summary>
        PartDataParse = 60,

        /// <summary>
        /// 停止安装包解析
        /// </summary>
        StopDataParse = 61,

        /// <summary>
        /// 获取分区安装包解析进度
        /// </summary>
        GetDataParseProgress = 62,

        /// <summary>
        /// 升级检测
        /// </summary>
        UpdateCheck = 63,
        /// <summary>
        /// Win11小范围升级
        /// </summary>
        Win11Update = 70,
    }
}
