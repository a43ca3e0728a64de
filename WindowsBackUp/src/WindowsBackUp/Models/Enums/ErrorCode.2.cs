using WindowsBackUp.Language.Constant;

namespace WindowsBackUp.Models.Enums
{
    /// <summary>
    /// Each member's integer value is the code used at run time, and its ErrorDescription repeats
    /// that number and names the language key for the message. A member without an explicit value
    /// takes the previous member's value plus one. The attribute number must therefore be kept
    /// equal to that implicit value by hand, and inserting a member mid-block renumbers everything
    /// after it in that block.
    /// </summary>
    public enum ErrorCode
    {
        /// <summary>
        /// None is 0 and carries no ErrorDescription; the common block below follows implicitly,
        /// from Failed_Unkonow at 1 through Failed_UnzipError at 7.
        /// </summary>
        None = 0,

        //通用
        [ErrorDescription(1, LangKeySet.FAILED_UNKONW)]
        Failed_Unkonow,
        [ErrorDescription(2, LangKeySet.TASK_STOP)]
        Stop,
        [ErrorDescription(3, LangKeySet.FAILED_PARAM)]
        ERROR_PARA,
        [ErrorDescription(4, LangKeySet.Failed_DownloadFail)]
        Failed_DownloadFail,
        [ErrorDescription(5, LangKeySet.FAILED_OUTSPACE)]
        Failed_OutofSpace,
        [ErrorDescription(6, LangKeySet.FAILED_NETWORKERROR)]
        Failed_NetWorkError,
        [ErrorDescription(7, LangKeySet.FAILED_UNZIPERROR)]
        Failed_UnzipError,

        //DataDisk 1400 - 1428
        [ErrorDescription(1400, LangKeySet.FAILED_PROCESSOCUPY)]
        Failed_ProcessOccupy = 1400,
        /// <summary>
        /// Failed_ProcessOccupy pins this block at 1400; the rest count up one by one to
        /// Failed_ConvertDpt at 1428.
        /// </summary>
        [ErrorDescription(1401, LangKeySet.FAILED_DATACHECK)]
        Failed_DataCheck,
        [ErrorDescription(1402, LangKeySet.FAILED_CHANGLETTER)]
        Failed_ChangeLetter,
        [ErrorDescription(1403, LangKeySet.FAILED_LETTEROCCUPY)]
        Failed_LetterOccupy,
        [ErrorDescription(1404, LangKeySet.FAILED_OPENDISK)]
        Failed_OpenDisk,
        [ErrorDescription(1405, LangKeySet.FAILED_GETDISKLAYOUT)]
        Failed_GetDiskLayout,
        [ErrorDescription(1406, LangKeySet.FAILED_SETDISKLAYOUT)]
        Failed_SetDiskLayout,
        [ErrorDescription(1407, LangKeySet.FAILED_BADTRACK)]
        Failed_BadTrack,
        [ErrorDescription(1408, LangKeySet.FAILED_FORMAT)]
        Failed_Format,
        [ErrorDescription(1409, LangKeySet.FAILED_ALLOCATE)]
        Failed_Allocate,
        [ErrorDescription(1410, LangKeySet.FAILED_COMPRESSOPEN)]
        Failed_CompressOpen,
        [ErrorDescription(1411, LangKeySet.FAILED_COMPRESSMOVE)]
        Failed_CompressMove,
        [ErrorDescription(1412, LangKeySet.FAILED_MOVE)]
        Failed_Move,
        [ErrorDescription(1413, LangKeySet.FAILED_GETFREESPACE)]
        Failed_GetFreeSpace,
        [ErrorDescription(1414, LangKeySet.FAILED_GETFILE)]
        Failed_GetFile,
        [ErrorDescription(1415, LangKeySet.FAILED_MOVEFILE)]
        Failed_MoveFile,
        [ErrorDescription(1416, LangKeySet.FAILED_COMPRESSPART)]
        Failed_CompressPart,
        [ErrorDescription(1417, LangKeySet.FAILED_EXTRENDREAD)]
        Failed_ExtendRead,
        [ErrorDescription(1418, LangKeySet.FAILED_EXTRENDMOVE)]
        Failed_ExtendMove,
        [ErrorDescription(1419, LangKeySet.FAILED_OVERMERGESPACE)]
        Failed_OverMegreSpace,
        [ErrorDescription(1420, LangKeySet.FAILED_NOSORT)]
        Failed_NoSort,
        [ErrorDescription(1421, LangKeySet.FAILED_OVEREXTENDSPACE)]
        Failed_OverExtendSpace,
        [ErrorDescription(1422, LangKeySet.FAILED_QUERYCOMPRESSSPACE)]
        Failed_QueryCompress,
        [ErrorDescription(1423, LangKeySet.FAILED_LOCKPARTITION)]
        Failed_LockPartition,
        [ErrorDescription(1424, LangKeySet.FAILED_NOMOVEFILE)]
        Failed_NoMoveFile,
        /// <summary>
        /// Failed_RepairSystem (1425) and Failed_BadSystemFile (1426) are separate codes that share
        /// the FAILED_REPAIR message key.
        /// </summary>
        [ErrorDescription(1425, LangKeySet.FAILED_REPAIR)]
        Failed_RepairSystem,
        [ErrorDescription(1426, LangKeySet.FAILED_REPAIR)]
        Failed_BadSystemFile,
        [ErrorDescription(1427, LangKeySet.FAILED_UNSUPPORT)]
        Failed_CompressNotSupport,
        [ErrorDescription(1428, LangKeySet.FAILED_CONVERTDPT)]
        Failed_ConvertDpt,

        //ISO生成 1440 - 1449
        [ErrorDescription(1440, LangKeySet.FAILED_BURNNINGPARAMETER)]
        Failed_BURNING_PARAMETER = 1440,
        /// <summary>
        /// Starting at the pinned 1440, this block ends with Failed_BURNING_ISO_COPY at 1443.
        /// </summary>
        [ErrorDescription(1441, LangKeySet.FAILED_BURNNINGISOABN)]
        Failed_BURNING_ISO_ABN,
        [ErrorDescription(1442, LangKeySet.FAILED_BURNNINGTARGETFORMAT)]
        Failed_BURNING_FORMAT,
        [ErrorDescription(1443, LangKeySet.FAILED_BURNNINGCOPYPE)]
        Failed_BURNING_ISO_COPY,

        //克隆 1450 - 1484
        [ErrorDescription(1450, LangKeySet.FAILED_UNKONW)]
        OPEN_DEVICE_FAIL = 1450,
        /// <summary>
        /// OPEN_DEVICE_FAIL is pinned at 1450 and the implicit run ends at DISK_RAW, 1459; most of
        /// these share FAILED_UNKONW as their message key.
        /// </summary>
        [ErrorDescription(1451, LangKeySet.FAILED_UNKONW)]
        NOT_FIND_VOLUME,    //遍历结果中没有的扇区
        [ErrorDescription(1452, LangKeySet.FAILED_UNKONW)]
        DISK_SIZE_NOTENOUGH,//目标盘空间小于源盘
        [ErrorDescription(1453, LangKeySet.FAILED_UNKONW)]
        DELETE_PARTITION,
        [ErrorDescription(1454, LangKeySet.FAILED_UNKONW)]
        CLONE_PARTITION,
        [ErrorDescription(1455, LangKeySet.TASKRESULT_DETAIL_1430)]
        Failed_USER_EXIT,
        [ErrorDescription(1456, LangKeySet.FAILED_UNKONW)]
        READ_WRITE,
        [ErrorDescription(1457, LangKeySet.FAILED_UNKONW)]
        COPY_DATA,
        [ErrorDescription(1458, LangKeySet.FAILED_UNKONW)]
        CREATE_PARTITION,
        [ErrorDescription(1459, LangKeySet.Button_Format)]
        DISK_RAW,
        /// <summary>
        /// OS_64 is pinned at 1470, so 1460 to 1469 are unused.
        /// </summary>
        [ErrorDescription(1470, LangKeySet.OS64)]
        OS_64 = 1470,
        /// <summary>
        /// NOFIND_DESTDISK, GET_SRCDISK_INFO, SET_DESTDISK_INFO, SET_ESP_MSR_GUID and
        /// ASSIGN_LETTER_ERR have explicit values but no ErrorDescription, so no message key is
        /// attached to them here.
        /// </summary>
        NOFIND_DESTDISK = 1471,
        /// <summary>
        /// CLEAR_DESTDISK_ERR is implicitly 1472, one past NOFIND_DESTDISK.
        /// </summary>
        [ErrorDescription(1472, LangKeySet.SetOffline)]
        CLEAR_DESTDISK_ERR,
        [ErrorDescription(1473, LangKeySet.RecoveryABR)]
        SRCDISK_TYPE_NOGPT,
        GET_SRCDISK_INFO = 1474,
        SET_DESTDISK_INFO = 1475,
        SET_ESP_MSR_GUID = 1476,
        /// <summary>
        /// DISKCOPY_ERR is pinned at 1477, the same value it would take after SET_ESP_MSR_GUID
        /// (1476).
        /// </summary>
        [ErrorDescription(1477, LangKeySet.COPYFILEERR)]
        DISKCOPY_ERR = 1477,
        [ErrorDescription(1478, LangKeySet.SetOnline)]
        DISK_ONLINE_FAIL,
        ASSIGN_LETTER_ERR = 1479,
        /// <summary>
        /// BCD_REPAIR_ERR follows ASSIGN_LETTER_ERR (1479), so it is 1480; the block ends at
        /// CREATETARGETVOLUME_ERR, 1484.
        /// </summary>
        [ErrorDescription(1480, LangKeySet.RecoveryABR)]
        BCD_REPAIR_ERR,
        [ErrorDescription(1481, LangKeySet.FAILED_CLONE)]
        USER_STOP,
        [ErrorDescription(1482, LangKeySet.FAILED_CLONE)]
        OPENDISK_ERR,
        [ErrorDescription(1483, LangKeySet.FAILED_CLONE)]
        GETCLUSTERINFO_ERR,
        [ErrorDescription(1484, LangKeySet.FAILED_CLONE)]
        CREATETARGETVOLUME_ERR,

        //系统压缩 1500 - 1507
        [ErrorDescription(1500, LangKeySet.FAILED_TSFCNOTINIT)]
        TSFC_NOT_INIT = 1500,
        /// <summary>
        /// TSFC_INIT_FILESYSTEM is 1501, one past the pinned TSFC_NOT_INIT. This block runs to 1507
        /// and uses the same message keys, in the same order, as the ERROR_TSFC_ block at 2300 to
        /// 2307.
        /// </summary>
        [ErrorDescription(1501, LangKeySet.FAILED_TSFCINITFILESYSTEM)]
        TSFC_INIT_FILESYSTEM,
        [ErrorDescription(1502, LangKeySet.FAILED_TSFCSCANFIEL)]
        TSFC_SCANFILE,
        [ErrorDescription(1503, LangKeySet.FAILED_TSFCMOVE)]
        TSFC_MOVE_LAGERFILE,
        [ErrorDescription(1504, LangKeySet.FAILED_TSFCCONVERT)]
        TSFC_CONVERT,
        [ErrorDescription(1505, LangKeySet.FAILED_TSFCNOENOUGHSPACE)]
        TSFC_NOT_ENOUGH_SPACE,
        [ErrorDescription(1506, LangKeySet.FAILED_TSFCPARTTYPECHANGE)]
        TSFC_CHANGE_PARTITION_TYPR,
        [ErrorDescription(1507, LangKeySet.FAILED_TSFCSKIPPATH)]
        TSFC_GET_THROW_FILE,

        //预览 2400
        [ErrorDescription(2400, LangKeySet.FAILED_DISKCLONEPREVIEW)]
        DISKCLONEPREVIEWFAILED = 2400,

        //修复 系统恢复2401 - 2423
        [ErrorDescription(2401, LangKeySet.FAILED_EXIT)]
        REPAIR_EXIT = 2401,
        /// <summary>
        /// REPAIR_SCANOVER is 2402, one past the pinned REPAIR_EXIT. FAILED_PARTBAD is later pinned
        /// at 2406, the value it would take anyway. The count then runs unbroken through the PE,
        /// ESD, ISO and Win11 members to OverLimit_Disk_ERROR at 2423.
        /// </summary>
        [ErrorDescription(2402, LangKeySet.FAILED_SCANOVER)]
        REPAIR_SCANOVER,
        [ErrorDescription(2403, LangKeySet.FAILED_OVERLIMIT)]
        REPAIR_OVERLIMIT,
        [ErrorDescription(2404, LangKeySet.FAILED_SIZEOVET)]
        REPAIR_SIZEOVET,
        [ErrorDescription(2405, LangKeySet.FAILED_UNKONW)]
        REPAIR_SYSTEMPROTECT,
        //异常修复扇坏函数自定义错误值
        [ErrorDescription(2406, LangKeySet.FAILED_BADPART)]
        FAILED_PARTBAD = 2406,
        [ErrorDescription(2407, LangKeySet.FAILED_BIGFILE)]
        PARTFILESIZE_ERROR,
        //PE无法升级扇区扇区不够
        [ErrorDescription(2408, LangKeySet.FAILED_PEDISKUNENOUGHSPACE)]
        PE_DISKUNENOUGHSPACE,
        [ErrorDescription(2409, LangKeySet.FAILED_PENETWORKLOW)]
        PE_NETWORKLOW,
        [ErrorDescription(2410, LangKeySet.FAILED_PEGETISOERROR)]
        PE_GETISOERROR,
        [ErrorDescription(2411, LangKeySet.NONEERROR)]
        PE_NONEERROR,
        [ErrorDescription(2412, LangKeySet.RecoveryABR)]
        PE_DEVICEERROR,
        //ESD转ISO失败
        [ErrorDescription(2413, LangKeySet.FAILED_ESD_TO_ISOERROR)]
        ESD_TO_ISOERROR,
        //镜像引导创建失败
        [ErrorDescription(2414, LangKeySet.FAILED_ESDMAKE_ERROR)]
        ISO_START_ERROR,
        
        //Win11升级 
        [ErrorDescription(2415, LangKeySet.UpdateDownloadCancel)]
        Win_Update_DOWNLOAD_CANCEL,
        /// <summary>
        /// Win_Update_NetWorkError is 2416 only because the PE, ESD and ISO members come before it;
        /// inserting one there renumbers all Win11 codes.
        /// </summary>
        [ErrorDescription(2416, LangKeySet.FAILED_NETWORKERROR)]
        Win_Update_NetWorkError,
        [ErrorDescription(2417, LangKeySet.FAILED_UNKONW)]
        Win_Update_Failed_Unkonow,
        [ErrorDescription(2418, LangKeySet.FAILED_RSC_ERROR)]
        RSC_ERROR,
        [ErrorDescription(2419, LangKeySet.FAILED_CPSC_ERROR)]
        CPSC_ERROR,
        [ErrorDescription(2420, LangKeySet.FAILED_USC_ERROR)]
        USC_ERROR,
        [ErrorDescription(2421, LangKeySet.FAILED_REC_ERROR)]
        REC_ERROR,
        [ErrorDescription(2422, LangKeySet.FAILED_POH_ERROR)]
        POH_ERROR,
        [ErrorDescription(2423, LangKeySet.FAILED_OverLimit_Disk_ERROR)]
        OverLimit_Disk_ERROR,
        

        //SDK

        //时追通信 1000-1002
        [ErrorDescription(1000, LangKeySet.FAILED_UNKONW)]
        ERROR_SERVER_INIT_FAILED = 1000,
        /// <summary>
        /// Each SDK block starts at an explicit value (1000, 1100, 1200, 1205, 2000, 2300), so
        /// declaring them after the 2400 block does not change their numbers.
        /// </summary>
        [ErrorDescription(1001, LangKeySet.FAILED_UNKONW)]
        ERROR_SERVER_SEND_FAILED,
        [ErrorDescription(1002, LangKeySet.FAILED_UNKONW)]
        ERROR_SERVER_INVALID_CMD,

        //设备输入输出 1100-1108
        [ErrorDescription(1100, LangKeySet.FAILED_UNKONW)]
        ERROR_DEVICE_IO_INVALID_PERAMETER = 1100,
        [ErrorDescription(1101, LangKeySet.FAILED_UNKONW)]
        ERROR_DEVICE_IO_FAIL_OPEN,
        [ErrorDescription(1102, LangKeySet.FAILED_UNKONW)]
        ERROR_DEVICE_IO_NOT_OPEN,
        [ErrorDescription(1103, LangKeySet.FAILED_UNKONW)]
        ERROR_DEVICE_IO_FAIL_READ,
        [ErrorDescription(1104, LangKeySet.FAILED_UNKONW)]
        ERROR_DEVICE_IO_READ_TIMEOUT,
        /// <summary>
        /// Only the write failures, 1105 and 1106, use RecoveryABR; the other device codes from
        /// 1100 to 1108 use FAILED_UNKONW.
        /// </summary>
        [ErrorDescription(1105, LangKeySet.RecoveryABR)]
        ERROR_DEVICE_IO_FAIL_WRITE,
        [ErrorDescription(1106, LangKeySet.RecoveryABR)]
        ERROR_DEVICE_IO_WRITE_OUTTIME,
        [ErrorDescription(1107, LangKeySet.FAILED_UNKONW)]
        ERROR_DEVICE_IO_SKIP,
        [ErrorDescription(1108, LangKeySet.FAILED_UNKONW)]
        ERROR_DEVICE_IO_NOT_SKIP,

        //上下文无效 1200-1204
        [ErrorDescription(1200, LangKeySet.FAILED_UNKONW)]
        ERROR_CONTEXT = 1200,
        [ErrorDescription(1201, LangKeySet.FAILED_UNKONW)]
        ERROR_OPERATION,
        [ErrorDescription(1202, LangKeySet.FAILED_UNKONW)]
        ERROR_DISK_OPEN,
        [ErrorDescription(1203, LangKeySet.FAILED_UNKONW)]
        ERROR_DISK_IO,
        [ErrorDescription(1204, LangKeySet.FAILED_UNKONW)]
        ERROR_OP_INIT,

        //分区异常 1205-1208
        [ErrorDescription(1205, LangKeySet.FAILED_UNKONW)]
        ERROR_PART_TABLE = 1205,
        /// <summary>
        /// ERROR_PART_TABLE is pinned at 1205, which equals ERROR_OP_INIT plus one, so 1200 to 1208
        /// form one unbroken range.
        /// </summary>
        [ErrorDescription(1206, LangKeySet.FAILED_UNKONW)]
        ERROR_PART_TABL_INIT,
        [ErrorDescription(1207, LangKeySet.FAILED_UNKONW)]
        ERROR_PART_TABL_OVERLAP,
        [ErrorDescription(1208, LangKeySet.FAILED_UNKONW)]
        ERROR_FIND_TARGET_PART,

        //上下文克隆 2000-2004
        [ErrorDescription(2000, LangKeySet.FAILED_UNKONW)]
        ERROR_CLONE_DATA = 2000,
        [ErrorDescription(2001, LangKeySet.FAILED_UNKONW)]
        ERROR_THEARD,
        [ErrorDescription(2002, LangKeySet.Recovery_Failed_emsgTitle)]
        ERROR_REPAIR_BOOT,
        [ErrorDescription(2003, LangKeySet.FAILED_UNKONW)]
        ERROR_DISK_OPT,
        [ErrorDescription(2004, LangKeySet.FAILED_UNKONW)]
        ERROR_FILESYSTEM,

        // TSFC作业 2300-2307
        [ErrorDescription(2300, LangKeySet.FAILED_TSFCNOTINIT)]
        ERROR_TSFC_NOT_INIT = 2300,
        [ErrorDescription(2301, LangKeySet.FAILED_TSFCINITFILESYSTEM)]
        ERROR_TSFC_INIT_FILESYSTEM,
        [ErrorDescription(2302, LangKeySet.FAILED_TSFCSCANFIEL)]
        ERROR_TSFC_SCANFILE,
        [ErrorDescription(2303, LangKeySet.FAILED_TSFCMOVE)]
        ERROR_TSFC_MOVE_LAGERFILE,
        [ErrorDescription(2304, LangKeySet.FAILED_TSFCCONVERT)]
        ERROR_TSFC_CONVERT,
        [ErrorDescription(2305, LangKeySet.FAILED_TSFCNOENOUGHSPACE)]
        ERROR_TSFC_NOT_ENOUGH_SPACE,
        [ErrorDescription(2306, LangKeySet.FAILED_TSFCPARTTYPECHANGE)]
        ERROR_TSFC_CHANGE_PARTITION_TYPR,
        [ErrorDescription(2307, LangKeySet.FAILED_TSFCSKIPPATH)]
        ERROR_TSFC_GET_THROW_FILE,

        //数据盘恢复
        [ErrorDescription(2500, LangKeySet.FAILED_UNKONW)]
        RECOVERY_EXCUTE_ERROR = 2500,
        /// <summary>
        /// This block runs from 2500 to 2517 and also holds RECOVERY_EXIT_SUCCESS (2506),
        /// RECOVERY_SCAN_FINISH (2507) and RECOVERY_PART_SUCCESS (2517).
        /// </summary>
        [ErrorDescription(2501, LangKeySet.FAILED_UNKONW)]
        DEVICE_UNOPEN_ERROR,
        [ErrorDescription(2502, LangKeySet.FAILED_UNKONW)]
        DEVICE_READ_ERROR,
        [ErrorDescription(2503, LangKeySet.FAILED_UNKONW)]
        DEVICE_LOCK_ERROR,
        [ErrorDescription(2504, LangKeySet.FAILED_UNKONW)]
        RECOVERY_READEND_ERROR,
        [ErrorDescription(2505, LangKeySet.FAILED_UNKONW)]
        RECOVERY_SETPOINT_ERROR,
        [ErrorDescription(2506, LangKeySet.FAILED_UNKONW)]
        RECOVERY_EXIT_SUCCESS,
        [ErrorDescription(2507, LangKeySet.FAILED_UNKONW)]
        RECOVERY_SCAN_FINISH,
        [ErrorDescription(2508, LangKeySet.RecoveryABR)]
        DEVICE_OPEN_ERROR,
        [ErrorDescription(2509, LangKeySet.RecoveryAbnormal)]
        RECOVEY_API_ERROR,
        [ErrorDescription(2510, LangKeySet.RecoveryAbnormal)]
        RECOVEY_DISKPART_ERROR,
        [ErrorDescription(2511, LangKeySet.RecoveryAbnormal)]
        RECOVEY_UNSPACE_ERROR,
        [ErrorDescription(2512, LangKeySet.RecoveryAbnormal)]
        RECOVEY_NOREPAIRFILE_ERROR,
        [ErrorDescription(2513, LangKeySet.RecoveryAbnormal)]
        RECOVEY_NOLETTER_ERROR,
        [ErrorDescription(2514, LangKeySet.RecoveryAbnormal)]
        RECOVEY_NOBADSECTOR_ERROR,
        [ErrorDescription(2515, LangKeySet.RecoveryAbnormal)]
        RECOVEY_SPACEOVERLIMIT_ERROR,
        [ErrorDescription(2516, LangKeySet.RecoveryAbnormal)]
        RECOVERY_COMMON_ERROR,
        [ErrorDescription(2517, LangKeySet.RecoveryAbnormal)]
        RECOVERY_PART_SUCCESS,

        //备份作业 2700 - 2715
        [ErrorDescription(2700, LangKeySet.FAILED_BACKUPFILE)]
        BackUpFile_Operate_Fail = 2700,
        [ErrorDescription(2701, LangKeySet.FAILED_BACKUPDISK)]
        BackUpDisk_operate_Fail,
        [ErrorDescription(2702, LangKeySet.FAILED_BACKUPPART)]
        BackUpPart_Operate_Fail,
        [ErrorDescription(2703, LangKeySet.FAILED_RESTOREFILE)]
        RestoreFile_Operate_Fail,
        [ErrorDescription(2704, LangKeySet.FAILED_RESTOREDISK)]
        RestoreDisk_operate_Fail,
        [ErrorDescription(2705, LangKeySet.FAILED_RESTOREPART)]
        RestorePart_Operate_Fail,
        [ErrorDescription(2706, LangKeySet.FAILED_RESTOREBOOT)]
        RestoreBoot_Operate_Fail,
        [ErrorDescription(2707, LangKeySet.FAILED_PREVIEWFILE)]
        PreviewFile_Operate_Fail,
        [ErrorDescription(2708, LangKeySet.FAILED_BACKUPOPENDISK)]
        Open_Disk_Fail,
        [ErrorDescription(2709, LangKeySet.FAILED_BACKUPPARTLOST)]
        Part_Lost,
        [ErrorDescription(2710, LangKeySet.FAILED_BACKUPFSISERROR)]
        FileSystem_Exception,
        [ErrorDescription(2711, LangKeySet.FAILED_BACKUPDEVICEERROR)]
        DeviceIO_Exception,
        /// <summary>
        /// DiskSpace_OverLimit is pinned at 2714 after DeviceIO_Exception (2711), leaving 2712 and
        /// 2713 unused; DiskHas_BadSector follows as 2715.
        /// </summary>
        [ErrorDescription(2714, LangKeySet.FAILED_BACKUPOVERLIMIT)]
        DiskSpace_OverLimit = 2714,
        [ErrorDescription(2715, LangKeySet.FAILED_BACKUPHAS_BADSECTOR)]
        DiskHas_BadSector,

        //文件备份 2801 - 2805
        [ErrorDescription(2801, LangKeySet.FAILED_BAKCUPNFILEORAFERR)]
        FileBackUp_Fail = 2801,
        [ErrorDescription(2802, LangKeySet.FAILED_BAKCUPNFILEOTPERR)]
        FileBackUp_Oprate_Fail,
        [ErrorDescription(2803, LangKeySet.FAILED_BAKCUPNFILEOPNERR)]
        FileBackUp_Open_Fail,
        [ErrorDescription(2804, LangKeySet.FAILED_BAKCUPNFILERDERR)]
        FileBackUp_Read_Fail,
        [ErrorDescription(2805, LangKeySet.FAILED_BAKCUPNFILEWTERR)]
        FileBackUp_Write_Fail,

        //备份文件 2900

        [ErrorDescription(2900, LangKeySet.FAILED_BACKUPFILE)]
        Invaild_BackUpFile = 2900,


        /// <summary>
        /// RestoreSourceTarget_NotExists is 10001 with no ErrorDescription; Restore_Has_BitLock
        /// follows implicitly as 10002.
        /// </summary>
        RestoreSourceTarget_NotExists = 10001,
        [ErrorDescription(10002, LangKeySet.Failed_Restore_HasBitLocker)]
        Restore_Has_BitLock,
        /// <summary>
        /// Process_Kill_Fail pins 10090; the seven members after it carry no ErrorDescription and
        /// take 10091 to 10097.
        /// </summary>
        [ErrorDescription(10090, LangKeySet.Failed_Restore_ProcessKill)]
        Process_Kill_Fail = 10090,
        CreateDirectory_Fail,
        Output_File_Fail,
        Directory_Vaild_Fail,
        User_Cancel,
        Target_Path_Clear_Error,
        Soure_Delete_Error,
        Create_Symbol_Link_Error,
        /// <summary>
        /// App_Part_Not_NTFS is implicitly 10098, the number in its attribute; adding a member
        /// above it breaks that match.
        /// </summary>
        [ErrorDescription(10098, LangKeySet.Failed_AppPart_NotNtfs)]
        App_Part_Not_NTFS,

        // Other names the callers use for the codes above.
        Success = None,
        Succ = None,
        OK = None,
        ERR_SUCCESS = None,
        NONE = None,
        Failed = Failed_Unkonow,
        SystemUnknow = Failed_Unkonow,
        Cancelled = User_Cancel,
    }
}
