/*
 * Builds backup control requests and passes them to the shared-memory pipe client. Starting a
 * backup wraps a full system-backup payload around one disk. Trans2BackDiskInfo turns that disk
 * into the service's disk and partition records: it filters the partitions, then works out each
 * one's sector-backup flag, volume path, drive letter and boot role. Stop, pause and resume each
 * send one small message that carries only the backup configuration GUID; only the control action
 * differs. Before handing each envelope to the pipe client's shared instance, the code sets
 * Data_size to the UTF-8 byte length of the payload's JSON, and it returns the send result
 * unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using WindowsBackUp.Helper;
using WindowsBackUp.Models;
using WindowsBackUp.Models.PipeMsgModels;
using Models = WindowsBackUp.Models;

public sealed class BackUpPipeClient
{
    /// <summary>
    /// Always reports ready, without checking a connection or the service.
    /// </summary>
    public bool IsReady()
    {
        return true;
    }

    /// <summary>
    /// 开始全盘备份
    /// </summary>
    /// <param name="currentSelectedDisk"></param>
    /// <param name="backUpFilePath"></param>
    /// <param name="sessionGuid"></param>
    /// <param name="backCfgGuid"></param>
    /// <returns></returns>
    public bool SendDiskBackUpRequest(DiskInfo currentSelectedDisk, string backUpFilePath, string sessionGuid, string backCfgGuid)
    {
        // A null disk, a null partition list or an empty one returns false without sending
        // anything. A disk with partitions is still sent even if the filter in Trans2BackDiskInfo
        // keeps none of them, which leaves Part_infos empty.
        if (currentSelectedDisk?.Partitions?.Any() == true)
        {
            // Request_cmd 9 with the Start action begins a backup, while the stop, pause and
            // resume requests use Request_cmd 1.
            var diskBackUpPipeMsgSendInfo = new BaseLibCommunicationSendInfo<DiskBackUpPipeMsgSendInfo>
            {
                Request_cmd = 9,
                Control_cmd = ControlCommand.Start,
                Module_id = BackupScenario.BackUpAndRestore,
                Has_data = true,
            };

            var sub = new DiskBackUpPipeMsgSendInfo
            {
                Backup_type = Models.Enums.BackupType.System,
                Backup_attr = Models.Enums.BackUpAttr.FullBackUp,
                Backup_time = 0,
                Compress_level = 4,
                Base_backup_file_path = string.Empty,
                Backup_file_path = backUpFilePath,
                Session_guid = sessionGuid,
                Backup_guid = backCfgGuid,
                File_spilt_size = long.MaxValue - 1,

                Disk_infos = new List<BackDiskInfo>
                {
                    Trans2BackDiskInfo(currentSelectedDisk),
                },
            };

            // Data_size counts UTF-8 bytes of the JSON, not characters, so a non-ASCII character
            // in a path counts as two to four bytes.
            var jsonSend = SerializableHelper.SerializeJsonCaseName(sub);
            diskBackUpPipeMsgSendInfo.Data_size = Encoding.UTF8.GetByteCount(jsonSend);
            diskBackUpPipeMsgSendInfo.Data = sub;
            // The result comes straight from the pipe client, with no retry here.
            return SharedMemoryPipeClient.GetInstance().SendSucceeded(diskBackUpPipeMsgSendInfo);
        }
        return false;
    }

    /// <summary>
    /// 转换全盘备份
    /// </summary>
    /// <param name="diskInfo"></param>
    /// <returns></returns>
    private BackDiskInfo Trans2BackDiskInfo(DiskInfo diskInfo)
    {
        var backDiskInfo = new BackDiskInfo()
        {
            Disk_path = diskInfo.Device_id,
            Sector_size = checked((int)diskInfo.Sector_size),
            Total_bytes = diskInfo.Total_size,
            Dpt_type = diskInfo.Dpt_type,

            Disk_name = diskInfo.Name,
            Vendor = diskInfo.Vendor_name,
            Serial_number = diskInfo.Serial_number,
            Model = diskInfo.Product_name,
            Uuid = diskInfo.Uuid,
        };
        backDiskInfo.Signature = diskInfo.Signature;
        backDiskInfo.Part_infos = new List<BackPartitionInfo>();


        ///ps : windows内建的ntfs格式分区类型,可以打包成静态备份,不需要考虑是否已分配盘符
        ///ps : 存储空间只读也不行
        foreach (var partInfo in diskInfo.Partitions.Where(t =>
        (t.System_type == Models.Enums.FileSystemType.NTFS || t.System_type == Models.Enums.FileSystemType.exFAT) &&
        t.Bitlocker_status != Models.Enums.BitLockerStatus.Unlock && t.Can_read == true))
        {
            var backPartitionInfo = new BackPartitionInfo();

            if (partInfo.System_type == Models.Enums.FileSystemType.NTFS || partInfo.System_type == Models.Enums.FileSystemType.exFAT)
            {
                // For partitions that pass the filter above, the second clause is always true, so
                // the flag is true exactly when the BitLocker status is not the enum's default
                // value.
                backPartitionInfo.Is_sector_backup =
                partInfo.Bitlocker_status != default(Models.Enums.BitLockerStatus) &&
                (partInfo.Bitlocker_status != Models.Enums.BitLockerStatus.Unlock || partInfo.Is_used_disk_id);//支持备份已使用的分区
            }
            else
            {
                backPartitionInfo.Is_sector_backup = true;
            }

            // A volume path is sent only for a readable partition that is not locked and not
            // marked Is_used_disk_id; otherwise an empty string is sent.
            backPartitionInfo.Volume_path = (!partInfo.Is_used_disk_id && partInfo.Can_read && partInfo.Bitlocker_status != Models.Enums.BitLockerStatus.Lock) //如果非已分配磁盘id、可读且未加锁才可读取
            ? partInfo.Device_id : string.Empty;

            // "C:" becomes "C", a value without a trailing colon such as N/A passes through
            // unchanged, and a null Mount_point would throw NullReferenceException.
            backPartitionInfo.Letter = partInfo.Mount_point.TrimEnd(':'); //未分配盘符时值为N/A，可以容错过去
            backPartitionInfo.Filesys_type = partInfo.System_type;
            backPartitionInfo.Bitlocker_status = partInfo.Bitlocker_status;
            backPartitionInfo.Offset = partInfo.Disk_offset;
            backPartitionInfo.Used_size = (Int64)partInfo.Used_size;
            backPartitionInfo.Total_size = (Int64)partInfo.Total_size;

            backPartitionInfo.Volume_name = partInfo.Name;

            #region 适配系统分区

            // Only the system partition gets a version string. The string comes from the running
            // OS, not from the disk, and a version not listed below leaves Windows_version unset.
            if (partInfo.Is_system_partition)
            {
                switch (SystemInfo.GetWindowsVersionCode())
                {
                    case WindowsVersion.WIN_10:
                        backPartitionInfo.Windows_version = "10.10.None.None";
                        break;

                    case WindowsVersion.WIN_81:
                        backPartitionInfo.Windows_version = "81.81.None.None";
                        break;

                    case WindowsVersion.WIN_8:
                        backPartitionInfo.Windows_version = "90.45.None.None";
                        break;

                    case WindowsVersion.WIN_7:
                        backPartitionInfo.Windows_version = "71.7.None.None";
                        break;

                    case WindowsVersion.WIN_11:
                        // The Windows 11 string is read from the resource table rather than
                        // written as a literal.
                        backPartitionInfo.Windows_version = StringResources.GetString(1379997402);
                        break;

                    default:
                        break;
                }
            }

            int boot_type = 0;//0.表示非启动盘【包含系统盘】、1.表示启动盘【启动盘必不为系统盘】、2.系统盘【系统盘必为启动盘】或者3.启动盘且系统盘
            // On GPT, an ESP on the system disk gives 1 and any other system partition gives 2, so
            // GPT never yields 3. On MBR, each Boot_indicator/Is_system_partition pair maps
            // directly: false/false is 0, true/false is 1, false/true is 2 and true/true is 3. Any
            // other table type stays 0.
            if (diskInfo.Dpt_type == Models.Enums.PartitionTableType.GPT)
            {
                //EFI分区1.instanceInfo.BootUefi为true时标识为启动盘，2.当前系统分区也为启动盘
                if (partInfo.Partition_type == Models.Enums.PartitionType.ESP && diskInfo.Is_system_disk)
                    boot_type = 1;
                else if (partInfo.Is_system_partition)
                    boot_type = 2;
            }
            else if (diskInfo.Dpt_type == Models.Enums.PartitionTableType.MBR)
            {
                //BootIndicator =false（0）时标识非启动盘 ，当值为true（80）时，如果该系统盘，该分区为启动盘
                if (partInfo.Boot_indicator == false && partInfo.Is_system_partition == false)
                    boot_type = 0;
                else if (partInfo.Boot_indicator == true && partInfo.Is_system_partition == false)
                    boot_type = 1;
                else if (partInfo.Boot_indicator == false && partInfo.Is_system_partition == true)
                    boot_type = 2;
                else if (partInfo.Boot_indicator == true && partInfo.Is_system_partition == true)
                    boot_type = 3;
            }

            #endregion

            backPartitionInfo.Boot_type = boot_type;
            backDiskInfo.Part_infos.Add(backPartitionInfo);
        }

        return backDiskInfo;
    }

    /// <summary>
    /// 停止备份
    /// </summary>
    /// <param name="backUpCfgGuid">备份配置标识符号</param>
    /// <returns></returns>
    public bool SendStopRequest(string backUpCfgGuid)
    {
        // Stop, pause and resume all send a StopMessage holding only the configuration GUID, and
        // the Control_cmd alone tells the service which action is meant.
        var sendMsg = new BaseLibCommunicationSendInfo<StopMessage>()
        {
            Request_cmd = 1,
            Control_cmd = ControlCommand.Cancel,
            Module_id = BackupScenario.BackUpAndRestore,
            Has_data = true,
        };

        var msg = new StopMessage()
        {
            Backup_guid = backUpCfgGuid,
        };
        var jsonSend = SerializableHelper.SerializeJsonCaseName(msg);
        sendMsg.Data_size = Encoding.UTF8.GetByteCount(jsonSend);
        sendMsg.Data = msg;
        return SharedMemoryPipeClient.GetInstance().SendSucceeded(sendMsg);
    }

    /// <summary>
    /// Uses the same envelope and message as SendStopRequest, differing only in the Paused action.
    /// </summary>
    public bool SendPauseRequest(string backUpCfgGuid)
    {
        var sendMsg = new BaseLibCommunicationSendInfo<StopMessage>()
        {
            Request_cmd = 1,
            Control_cmd = ControlCommand.Pause,
            Module_id = BackupScenario.BackUpAndRestore,
            Has_data = true,
        };

        var msg = new StopMessage()
        {
            Backup_guid = backUpCfgGuid,
        };
        var jsonSend = SerializableHelper.SerializeJsonCaseName(msg);
        sendMsg.Data_size = Encoding.UTF8.GetByteCount(jsonSend);
        sendMsg.Data = msg;
        return SharedMemoryPipeClient.GetInstance().SendSucceeded(sendMsg);
    }

    /// <summary>
    /// Uses the same envelope and message again, with the Continue action to resume a paused
    /// backup.
    /// </summary>
    public bool SendContinueRequest(string backUpCfgGuid)
    {
        var sendMsg = new BaseLibCommunicationSendInfo<StopMessage>()
        {
            Request_cmd = 1,
            Control_cmd = ControlCommand.Continue,
            Module_id = BackupScenario.BackUpAndRestore,
            Has_data = true,
        };

        var msg = new StopMessage()
        {
            Backup_guid = backUpCfgGuid,
        };
        var jsonSend = SerializableHelper.SerializeJsonCaseName(msg);
        sendMsg.Data_size = Encoding.UTF8.GetByteCount(jsonSend);
        sendMsg.Data = msg;
        return SharedMemoryPipeClient.GetInstance().SendSucceeded(sendMsg);
    }
}
