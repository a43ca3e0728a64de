/*
 * Gives each failure or outcome of the backup, restore, clone, partition-edit, media-writing and
 * file-restore work a fixed integer, with None (0) meaning success. Codes are grouped into numeric
 * bands by subsystem. For example, 1400–1428 are partition edits, 1470–1484 are whole-disk cloning
 * and 2500–2517 are recovery. Every member has an explicit value, so the order of declaration
 * never changes a number. A cast from int finds a member only by its value, so renumbering a
 * member changes which name an existing number reads as. A new code needs an unused number inside
 * the right band.
 */
namespace WindowsBackUp.Models.Enums
{
    /// <summary>
    /// Backed by int. A number with no member still casts without error and prints as its digits.
    /// For example, (ErrorCode)2712 prints as "2712".
    /// </summary>
    public enum ErrorCode
    {
        /// <summary>
        /// None is 0, so it is also default(ErrorCode), and a field that is never assigned reads as
        /// success.
        /// </summary>
        None = 0,/*成功 无错误*/
      

        Failed_Unkonow = 1,/*未知错误异常*/
        Stop = 2,/*停止*/
        ERROR_PARA = 3,/*参数异常*/
        Failed_DownloadFail = 4, /*下载失败*/
        Failed_OutofSpace = 5,   /*磁盘空间不足*/
        Failed_NetWorkError = 6, /*网络异常*/
        Failed_UnzipError = 7, /*文件解压失败*/
        /// <summary>
        /// 1400–1428 cover partition edits: letter changes, reading and writing the layout,
        /// formatting, shrinking, moving, extending and converting the table.
        /// </summary>
        Failed_ProcessOccupy = 1400, // 磁盘被占用
        Failed_DataCheck = 1401,		// 数据校验不正确
        Failed_ChangeLetter = 1402,	// 修改盘符失败
        Failed_LetterOccupy = 1403,	// 新盘符被占用
        Failed_OpenDisk = 1404,		//打开磁盘失败
        Failed_GetDiskLayout = 1405,	// 获取磁盘信息失败
        Failed_SetDiskLayout = 1406,	// 设置磁盘信息失败
        Failed_BadTrack = 1407,		// 坏道
        Failed_Format = 1408,			//格式化失败
        Failed_Allocate = 1409,		// 分配簇失败
        Failed_CompressOpen = 1410,	// 打开压缩信息失败
        Failed_CompressMove = 1411,	// 压缩文件，移动文件失败
        Failed_Move  = 1412,//按指定偏移移动数据失败
        Failed_GetFreeSpace = 1413,//获取磁盘可用空间时失败
        Failed_GetFile = 1414,//获取文件信息失败
        Failed_MoveFile = 1415,//移动文件失败
        Failed_CompressPart = 1416,//对压缩到的目的磁盘分区失败
        Failed_ExtendRead = 1417,//扩展分区数据读失败
        Failed_ExtendMove = 1418,//扩展分区数据写失败
        Failed_OverMegreSpace = 1419,//扩展空间超过能合并的空间
        Failed_NoSort = 1420,// 便签内无可用文件系统
        Failed_OverExtendSpace = 1421,// 放文件的分区无可用空间
        Failed_QueryCompress = 1422,//查询压缩空间失败
        Failed_LockPartition = 1423,//该分区文件已经损坏
        Failed_NoMoveFile = 1424,// 该分区没有需要移动的文件
        Failed_RepairSystem = 1425,//分区文件系统损坏
        Failed_BadSystemFile = 1426,// 修复文件系统损坏失败
        Failed_CompressNotSupport = 1427,//压缩后文件系统为不支持的类型
        Failed_ConvertDpt = 1428,//磁盘分区格式转换失败
        /// <summary>
        /// 1440–1443 cover writing an ISO image to a device: bad parameters, a faulty image, the
        /// format step and the copy step.
        /// </summary>
        Failed_BURNING_PARAMETER = 1440, // 刻录参数错误
        Failed_BURNING_ISO_ABN = 1441, // ISO镜像文件异常
        Failed_BURNING_FORMAT = 1442,  // ISO映像格式化化操作异常
        Failed_BURNING_ISO_COPY = 1443, // ISO映像复制异常

        /// <summary>
        /// 1450–1459 cover partition cloning, from opening the device to a raw disk that has no
        /// partition table.
        /// </summary>
        OPEN_DEVICE_FAIL = 1450, // 打开设备失败
        NOT_FIND_VOLUME = 1451, // 未找到目标盘
        DISK_SIZE_NOTENOUGH = 1452, // 磁盘空间不足
        DELETE_PARTITION = 1453, // 删除分区失败
        CLONE_PARTITION = 1454, // 克隆分区失败
        /// <summary>
        /// Failed_USER_EXIT (1455), USER_STOP (1481), Win_Update_DOWNLOAD_CANCEL (2415) and
        /// User_Cancel (10094) all mean the user cancelled, each in its own band. A check for
        /// cancellation has to name every one of them.
        /// </summary>
        Failed_USER_EXIT = 1455, // 用户取消
        READ_WRITE = 1456, // 读写失败
        COPY_DATA = 1457, // 写入数据失败
        CREATE_PARTITION = 1458, // 创建分区失败
        DISK_RAW = 1459, // 磁盘为raw格式，无分区表信息

         /// <summary>
         /// 1470–1484 follow a whole-disk clone through its steps: the 64-bit check, target
         /// preparation, copying, bringing the disk online, assigning letters and repairing the
         /// boot.
         /// </summary>
         OS_64 = 1470, // 64位克隆到32位系统上
         NOFIND_DESTDISK = 1471, // 未找到目标磁盘
         CLEAR_DESTDISK_ERR = 1472, // 目标磁盘格式化失败
         SRCDISK_TYPE_NOGPT = 1473, // 源磁盘非GPT分区磁盘
         GET_SRCDISK_INFO = 1474, // 获取源磁盘信息失败
         SET_DESTDISK_INFO = 1475, // 设置目标磁盘信息失败
         SET_ESP_MSR_GUID = 1476, // 设置ESP或MSR唯一GUID失败
         DISKCOPY_ERR = 1477, // 磁盘克隆失败
         DISK_ONLINE_FAIL = 1478, // 磁盘联机失败
         ASSIGN_LETTER_ERR = 1479, // 分配盘符失败
         BCD_REPAIR_ERR = 1480, // 引导修复失败
         USER_STOP = 1481, // 用户取消
         OPENDISK_ERR = 1482, // 打开磁盘失败
         GETCLUSTERINFO_ERR = 1483, // 获取簇信息失败
         CREATETARGETVOLUME_ERR = 1484, // 创建目标分区VOLUME失败

         /// <summary>
         /// The TSFC_ codes 1500–1507 repeat the ERROR_TSFC_ names at 2300–2307, each 800 lower.
         /// For example, TSFC_SCANFILE is 1502 and ERROR_TSFC_SCANFILE is 2302, so a check for one
         /// never matches the other.
         /// </summary>
         TSFC_NOT_INIT = 1500, // 没有初始化
         TSFC_INIT_FILESYSTEM = 1501, // 初始化文件系统失败
         TSFC_SCANFILE = 1502, // 扫描文件失败
         TSFC_MOVE_LAGERFILE = 1503, // 移动大文件失败
         TSFC_CONVERT = 1504, // 文件系统拓展错误，可能是磁盘异常导致的
         TSFC_NOT_ENOUGH_SPACE = 1505, // 没有足够的空间移动文件
         TSFC_CHANGE_PARTITION_TYPR = 1506, // 修改分区类型失败
         TSFC_GET_THROW_FILE = 1507, // 获取待抛弃文件失败


        DISKCLONEPREVIEWFAILED = 2400,//获取预估结果失败

        REPAIR_EXIT=2401,
        REPAIR_SCANOVER=2402,
        REPAIR_OVERLIMIT=2403,
        REPAIR_SIZEOVET=2404,
        REPAIR_SYSTEMPROTECT=2405,
        
        /// <summary>
        /// The trailing texts of 2406 and 2407 hold placeholders. Each has two %s for the
        /// partition, and 2407 also has two %d sizes in GB, in that order.
        /// </summary>
        FAILED_PARTBAD =2406,//备份失败：%s%s分区无法读写,请重新选择
        PARTFILESIZE_ERROR=2407,//备份失败：%s%s分区数据仅需要%d GB空间，建议选择小于%d GB的存储盘备份
        /// <summary>
        /// 2408–2412 are failures while making the system media: space, download, environment,
        /// unknown, and a hardware-architecture mismatch.
        /// </summary>
        PE_DISKUNENOUGHSPACE=2408,//系统制作失败：剩余空间不足，请选择其他存储目录
        PE_NETWORKLOW=2409,//系统制作失败：下载环境异常，请检查网络通畅或网络下载并发量上限
        PE_GETISOERROR=2410,//系统制作失败：环境异常，请尝试重新制作
        PE_NONEERROR=2411,//系统制作失败：未知错误
        PE_DEVICEERROR=2412, // 系统制作失败：该操作系统与目标备份设备的硬件架构不兼容

        ESD_TO_ISOERROR=2413, // ESD格式转换ISO格式失败
        ISO_START_ERROR=2414, // ISO文件写载失败

        /// <summary>
        /// 2415–2417 belong to the Windows update path. They are separate values from
        /// Failed_NetWorkError (6) and the other cancel codes.
        /// </summary>
        Win_Update_DOWNLOAD_CANCEL = 2415, // 用户取消
        Win_Update_NetWorkError = 2416,/*网络异常*/
        Win_Update_Failed_Unkonow = 2417,

        RSC_ERROR=2418,//修复扇区失败
        CPSC_ERROR=2419,//压缩边界扇区失败
        USC_ERROR=2420,//解压边界扇区失败
        REC_ERROR=2421,//恢复扇区失败
        POH_ERROR=2422,

        OverLimit_Disk_ERROR = 2423, // 超出磁盘容量上限

        /// <summary>
        /// 1000–1208 are declared after 2423 but keep their explicit values. Each trailing hex is
        /// the same number, for example 0x3E8 = 1000 and 0x4B8 = 1208.
        /// </summary>
        ERROR_SERVER_INIT_FAILED = 1000,//0x3E8,
        ERROR_SERVER_SEND_FAILED = 1001,//0x3E9,
        ERROR_SERVER_INVALID_CMD = 1002,//0x3EA,
        ERROR_DEVICE_IO_INVALID_PERAMETER = 1100,//0x44C,
        ERROR_DEVICE_IO_FAIL_OPEN = 1101,//0x44D,
        ERROR_DEVICE_IO_NOT_OPEN = 1102,//0x44E,
        ERROR_DEVICE_IO_FAIL_READ = 1103,//0x44F,
        ERROR_DEVICE_IO_READ_TIMEOUT = 1104,//0x450,
        ERROR_DEVICE_IO_FAIL_WRITE = 1105,//0x451,
        ERROR_DEVICE_IO_WRITE_OUTTIME = 1106,//0x452,
        ERROR_DEVICE_IO_SKIP = 1107,//0x453,
        ERROR_DEVICE_IO_NOT_SKIP = 1108,//0x454,
        ERROR_CONTEXT = 1200,//0x4B0,
        ERROR_OPERATION = 1201,//0x4B1,
        ERROR_DISK_OPEN = 1202,//0x4B2,
        ERROR_DISK_IO = 1203,//0x4B3,
        ERROR_OP_INIT = 1204,//0x4B4,
        ERROR_PART_TABLE = 1205,//0x4B5,
        ERROR_PART_TABL_INIT = 1206,//0x4B6,
        ERROR_PART_TABL_OVERLAP = 1207,//0x4B7,
        ERROR_FIND_TARGET_PART = 1208,//0x4B8,
        ERROR_CLONE_DATA = 2000,//0x7D0,
        ERROR_THEARD = 2001,//0x7D1,
        ERROR_REPAIR_BOOT = 2002,//0x7D2,
        ERROR_DISK_OPT = 2003,//0x7D3,
        ERROR_FILESYSTEM = 2004,//0x7D4

        ERROR_TSFC_NOT_INIT = 2300, // 没有初始化
        ERROR_TSFC_INIT_FILESYSTEM = 2301, // 初始化文件系统失败
        ERROR_TSFC_SCANFILE = 2302, // 扫描文件失败
        ERROR_TSFC_MOVE_LAGERFILE = 2303, // 移动大文件失败
        ERROR_TSFC_CONVERT = 2304, // 文件系统拓展错误，可能是磁盘异常导致的
        ERROR_TSFC_NOT_ENOUGH_SPACE = 2305, // 没有足够的空间移动文件
        ERROR_TSFC_CHANGE_PARTITION_TYPR = 2306, // 修改分区类型失败
        ERROR_TSFC_GET_THROW_FILE = 2307, // 获取待抛弃文件失败

        /// <summary>
        /// Some members of 2500–2517 name outcomes rather than failures: RECOVERY_EXIT_SUCCESS,
        /// RECOVERY_SCAN_FINISH and RECOVERY_PART_SUCCESS. A test of != None alone treats them like
        /// errors.
        /// </summary>
        RECOVERY_EXCUTE_ERROR = 2500,
        DEVICE_UNOPEN_ERROR = 2501,
        DEVICE_READ_ERROR = 2502,
        DEVICE_LOCK_ERROR = 2503,
        RECOVERY_READEND_ERROR = 2504,
        RECOVERY_SETPOINT_ERROR = 2505,
        RECOVERY_EXIT_SUCCESS = 2506,
        RECOVERY_SCAN_FINISH = 2507,
        DEVICE_OPEN_ERROR = 2508,
        RECOVEY_API_ERROR = 2509,
        RECOVEY_DISKPART_ERROR = 2510,
        RECOVEY_UNSPACE_ERROR = 2511,
        RECOVEY_NOREPAIRFILE_ERROR = 2512,
        RECOVEY_NOLETTER_ERROR = 2513,
        RECOVEY_NOBADSECTOR_ERROR = 2514,
        RECOVEY_SPACEOVERLIMIT_ERROR = 2515,
        RECOVERY_COMMON_ERROR = 2516,
        RECOVERY_PART_SUCCESS = 2517,

        /// <summary>
        /// 2700–2715 name which backup, restore or preview operation failed, then device,
        /// file-system, space and bad-sector causes.
        /// </summary>
        BackUpFile_Operate_Fail = 2700,
        BackUpDisk_operate_Fail = 2701,
        BackUpPart_Operate_Fail = 2702,
        RestoreFile_Operate_Fail = 2703,
        RestoreDisk_operate_Fail = 2704,
        RestorePart_Operate_Fail = 2705,
        RestoreBoot_Operate_Fail = 2706,
        PreviewFile_Operate_Fail = 2707,
        Open_Disk_Fail = 2708,
        Part_Lost = 2709,
        FileSystem_Exception = 2710,
        DeviceIO_Exception = 2711,
        DiskSpace_OverLimit = 2714,
        DiskHas_BadSector = 2715,

        /// <summary>
        /// 2801–2807 are file-backup failures by stage. The file-restore task codes follow at
        /// 2808–2812.
        /// </summary>
        FileBackUp_Fail = 2801,
        FileBackUp_Oprate_Fail = 2802,
        FileBackUp_Open_Fail = 2803,
        FileBackUp_Read_Fail = 2804,
        FileBackUp_Write_Fail = 2805,
        FileBackUp_Verify_Fail = 2807,

        /// <summary>
        /// 恢复任务编号已存在（新串行正在执行）
        /// </summary>
        FileRestore_TaskId_Duplicate = 2808,
        /// <summary>
        /// 指定恢复任务不存在
        /// </summary>
        FileRestore_Task_NotFound = 2809,
        /// <summary>
        /// 恢复任务未处于暂停状态
        /// </summary>
        FileRestore_Task_InvalidState = 2810,
        /// <summary>
        /// 输出位置冲突（越界/提权/系统路径等，详情见 ErrorMsg）
        /// </summary>
        FileRestore_OutputPath_Conflict = 2811,
        /// <summary>
        /// 备份快照或数据库内容已在恢复前被篡改/缺失
        /// </summary>
        FileRestore_BackupChanged = 2812,


        Invaild_BackUpFile = 2900,

        /// <summary>
        /// 10001 and 10002 stop a restore: a source or target that does not exist, or BitLocker
        /// being present.
        /// </summary>
        RestoreSourceTarget_NotExists = 10001,
        Restore_Has_BitLock = 10002,

        //公共错误
        Process_Kill_Fail = 10090,
        /// <summary>
        /// 10090–10098 are shared codes for any feature, from killing a process to creating
        /// symbolic links.
        /// </summary>
        CreateDirectory_Fail = 10091,
        Output_File_Fail = 10092,
        Directory_Vaild_Fail = 10093,
        User_Cancel = 10094,
        Target_Path_Clear_Error = 10095,
        Soure_Delete_Error = 10096,
        Create_Symbol_Link_Error = 10097,
        App_Part_Not_NTFS = 10098, // 应用分区不是NTFS分区
    }
}
