using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO.Pipes;
using System.Threading;
using System.IO;
using WindowsBackUp.Models.PipeMsgModels;
using WindowsBackUp.Helper;
using WindowsBackUp.Models.Enums;

namespace WindowsBackUp.Models.Communications
{
    /// <summary>
    /// Builds the pipe messages sent to the backend service and returns whether the pipe client
    /// reported success.
    /// </summary>
    public sealed class BaseLibCommunication
    {
        /// <summary>
        /// Asks the backend for the disk count. No payload is sent, so the data is empty and the
        /// control value is fixed at 1.
        /// </summary>
        public bool SendDiskCountRequest()
        {
            BaseLibCommunicationSendInfo<string> sendInfo = new BaseLibCommunicationSendInfo<string>()
            {
                Request_cmd = (int)RequestType.Data,
                Control_cmd = ControlCommand.DiskCount,
                Module_id = BackupScenario.BackUpAndRestore,
                Has_data = false,
                Trigger_control = 1,
                Data = string.Empty,
            };
            return SharedMemoryPipeClient.GetInstance().SendSucceeded(sendInfo);
        }

        public bool SendMenuDiskInfo(DiskInfo disk, string file_path, string session_guid, string backup_guid)
        {
            // A null disk, null partitions or an empty partition list sends nothing and returns
            // false.
            if (disk?.Partitions?.Any() == true)
            {
                BaseLibCommunicationSendInfo<DiskBackUpPipeMsgSendInfo> sendInfo = new BaseLibCommunicationSendInfo<DiskBackUpPipeMsgSendInfo>()
                {
                    Request_cmd = (int)RequestType.Data,
                    Control_cmd = ControlCommand.DiskBackUp,
                    Module_id = BackupScenario.BackUpAndRestore,
                    Has_data = true,
                    Trigger_control = (int)BackupOrRestore.BackUpBoot,
                };
                DiskBackUpPipeMsgSendInfo data = new DiskBackUpPipeMsgSendInfo
                {
                    Backup_type = BackupType.System,
                    Backup_attr = BackUpAttr.FullBackUp,
                    Backup_time = DateTime.UtcNow.Ticks,
                    Compress_level = 4,
                    Base_backup_file_path = Path.GetDirectoryName(file_path),
                    Backup_file_path = file_path,
                    Session_guid = session_guid,
                    Backup_guid = backup_guid,
                    File_spilt_size = long.MaxValue,
                    Disk_infos = new List<BackDiskInfo>
                    {
                        ProcessBackDiskInfo(disk)
                    }
                };
                string json = SerializableHelper.SerializeJsonCaseName(data);
                // This is the byte count of the JSON in the system's default ANSI code page, not
                // UTF-8. It must be computed after the data is fully built, or the size will not
                // match the payload.
                sendInfo.Data_size = Encoding.Default.GetByteCount(json);
                sendInfo.Data = data;
                return SharedMemoryPipeClient.GetInstance().SendSucceeded(sendInfo);
            }
            return false;
        }

        /// <summary>
        /// Converts a disk into the backup layout. It keeps only readable partitions with a
        /// non-zero size, so a disk where every partition is filtered out still yields an entry
        /// with no partitions.
        /// </summary>
        private BackDiskInfo ProcessBackDiskInfo(DiskInfo disk_info)
        {
            BackDiskInfo back_disk_info = new BackDiskInfo();
            back_disk_info.Disk_path = disk_info.Device_id;
            back_disk_info.Sector_size = (int)disk_info.Sector_size;
            back_disk_info.Total_bytes = disk_info.Total_size;
            back_disk_info.Dpt_type = disk_info.Dpt_type;
            back_disk_info.Disk_name = disk_info.Name;
            back_disk_info.Vendor = disk_info.Vendor_name;
            back_disk_info.Serial_number = disk_info.Serial_number;
            back_disk_info.Model = disk_info.Product_name;
            back_disk_info.Uuid = disk_info.Uuid;
            back_disk_info.Signature = disk_info.Signature;
            back_disk_info.Part_infos = new List<BackPartitionInfo>();
            foreach (var partition in disk_info.Partitions.Where(s => s.Can_read && !s.Is_size_zero))
            {
                BackPartitionInfo back_partition_info = new BackPartitionInfo();
                // NTFS and exFAT are copied by sector only when BitLocker is present and the
                // volume is either not unlocked or is addressed by disk id. Every other file
                // system is always copied by sector.
                back_partition_info.Is_sector_backup = (partition.System_type == FileSystemType.NTFS || partition.System_type == FileSystemType.exFAT) ? (partition.Bitlocker_status != BitLockerStatus.None && (partition.Bitlocker_status != BitLockerStatus.Unlock || partition.Is_used_disk_id)) : true;
                // The volume path is left empty when the partition is addressed by disk id,
                // unreadable or locked.
                back_partition_info.Volume_path = (partition.Is_used_disk_id == true || !partition.Can_read || partition.Bitlocker_status == BitLockerStatus.Lock) ? string.Empty : partition.Device_id;
                // For example, "C:" becomes "C". A null mount point throws here.
                back_partition_info.Letter = partition.Mount_point.TrimEnd(':');
                back_partition_info.Filesys_type = partition.System_type;
                back_partition_info.Bitlocker_status = partition.Bitlocker_status;
                back_partition_info.Offset = partition.Disk_offset;
                back_partition_info.Used_size = (long)partition.Used_size;
                back_partition_info.Total_size = (long)partition.Total_size;
                back_partition_info.Volume_name = partition.Name;
                BackPartitionInfo back_boot_partition_info = back_partition_info;
                if (partition.Is_system_partition)
                {
                    // Windows versions not listed here leave Windows_version unset.
                    switch (SystemInfo.GetWindowsVersionCode())
                    {
                        case WindowsVersion.Win_Other:
                            back_boot_partition_info.Windows_version = "system";
                            break;
                        case WindowsVersion.Win_2012R2:
                            back_boot_partition_info.Windows_version = "system_2012R2";
                            break;
                        case WindowsVersion.Win_2012:
                            back_boot_partition_info.Windows_version = "system_2012";
                            break;
                        case WindowsVersion.Win_2008R2:
                            back_boot_partition_info.Windows_version = "system_2008R2";
                            break;
                        case WindowsVersion.Win_2008:
                            back_boot_partition_info.Windows_version = "system_2008";
                            break;
                    }
                }
                // On GPT, 1 marks the ESP of the system disk, 2 the system partition and 0
                // anything else. The ESP check comes first, so it wins if both apply.
                if (disk_info.Dpt_type == PartitionTableType.GPT)
                {
                    if (partition.Partition_type == PartitionType.ESP && disk_info.Is_system_disk)
                    {
                        back_boot_partition_info.Boot_type = 1;
                    }
                    else if (partition.Is_system_partition)
                    {
                        back_boot_partition_info.Boot_type = 2;
                    }
                    else
                    {
                        back_boot_partition_info.Boot_type = 0;
                    }
                }
                else if (disk_info.Dpt_type == PartitionTableType.MBR)
                {
                    if (!partition.Boot_indicator && !partition.Is_system_partition)
                    {
                        back_boot_partition_info.Boot_type = 0;
                    }
                    else if (partition.Boot_indicator && !partition.Is_system_partition)
                    {
                        back_boot_partition_info.Boot_type = 1;
                    }
                    else if (!partition.Boot_indicator && partition.Is_system_partition)
                    {
                        back_boot_partition_info.Boot_type = 2;
                    }
                    else if (partition.Boot_indicator && partition.Is_system_partition)
                    {
                        back_boot_partition_info.Boot_type = 3;
                    }
                }
                back_disk_info.Part_infos.Add(back_boot_partition_info);
            }
            return back_disk_info;
        }

        /// <summary>
        /// 发送停止备份任务
        /// </summary>
        public bool SendStopTask(string guid)
        {
            // Stop, pause and continue share the disk-backup command and the same GUID payload.
            // Only Trigger_control selects the action.
            BaseLibCommunicationSendInfo<StopMessage> sendInfo = new BaseLibCommunicationSendInfo<StopMessage>()
            {
                Request_cmd = (int)RequestType.Data,
                Control_cmd = ControlCommand.DiskBackUp,
                Module_id = BackupScenario.BackUpAndRestore,
                Has_data = false,
                Trigger_control = (int)BackupOrRestore.Stop,
            };
            var data = new StopMessage
            {
                Backup_guid = guid
            };
            string json = SerializableHelper.SerializeJsonCaseName(data);
            sendInfo.Data_size = Encoding.Default.GetByteCount(json);
            sendInfo.Data = data;
            return SharedMemoryPipeClient.GetInstance().SendSucceeded(sendInfo);
        }

        /// <summary>
        /// 发送暂停备份任务
        /// </summary>
        public bool SendPauseTask(string guid)
        {
            BaseLibCommunicationSendInfo<StopMessage> sendInfo = new BaseLibCommunicationSendInfo<StopMessage>()
            {
                Request_cmd = (int)RequestType.Data,
                Control_cmd = ControlCommand.DiskBackUp,
                Module_id = BackupScenario.BackUpAndRestore,
                Has_data = false,
                Trigger_control = (int)BackupOrRestore.Pause,
            };
            var data = new StopMessage
            {
                Backup_guid = guid
            };
            string json = SerializableHelper.SerializeJsonCaseName(data);
            sendInfo.Data_size = Encoding.Default.GetByteCount(json);
            sendInfo.Data = data;
            return SharedMemoryPipeClient.GetInstance().SendSucceeded(sendInfo);
        }

        /// <summary>
        /// 发送继续备份任务
        /// </summary>
        public bool SendContinueTask(string guid)
        {
            BaseLibCommunicationSendInfo<StopMessage> sendInfo = new BaseLibCommunicationSendInfo<StopMessage>()
            {
                Request_cmd = (int)RequestType.Data,
                Control_cmd = ControlCommand.DiskBackUp,
                Module_id = BackupScenario.BackUpAndRestore,
                Has_data = false,
                Trigger_control = (int)BackupOrRestore.Continue,
            };
            var data = new StopMessage
            {
                Backup_guid = guid
            };
            string json = SerializableHelper.SerializeJsonCaseName(data);
            sendInfo.Data_size = Encoding.Default.GetByteCount(json);
            sendInfo.Data = data;
            return SharedMemoryPipeClient.GetInstance().SendSucceeded(sendInfo);
        }
    }
}
