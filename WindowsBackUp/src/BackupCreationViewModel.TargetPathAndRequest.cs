/*
 * Chooses where new system, disk and file backups are saved and what they are named, and builds
 * the JSON pipe request that starts a full system-partition image backup. GetBackupTargetPath gets
 * every disk from PipeClient and lets GetDefaultSaveDisk pick a partition. It then fills the base
 * folder for the backup type only while that folder is still empty, so a folder set earlier
 * survives later calls. GenerateUniqueFolderName uses SanitizeFileName to turn a typed or default
 * name into one that no folder or zip in the target directory already uses. BuildDiskBackupMessage
 * combines the disk description from BuildBackDiskInfo with the split size from GetFileSplitSize.
 */
using AppGlobals = WindowsBackUp.Views;
using BugSplatDotNet;
using CommonRegister;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using TS.Base;
using TS.Json;
using TS.Language;
using TS.MvvmLight.Command;
using TS.MvvmLight.Messaging;
using TS.Common;
using RegisterAndLog;
using WindowsBackUp.Helper;
using WindowsBackUp.Manager;
using WindowsBackUp.Models;
using WindowsBackUp.Models.Enums;
using WindowsBackUp.Models.PipeMsgModels;
using WindowsBackUp.Properties;

public sealed partial class BackupCreationViewModel : ViewModelBase2
{
    /// <summary>
    /// 自动获取系统备份存储路径
    /// </summary>
    /// <returns></returns>
    public string GetBackupTargetPath(BackupType backupType)
    {
        // Every failure path, including an exception, returns the LanguageKey.FolderIsNull string
        // instead of a path, so callers must test for that value rather than for null or empty.
        try
        {
            var alldisk = PipeClient.GetInstance().CloneDisks();

            if (alldisk == null || !alldisk.Any())
            {
                AppLogger3.LogWarn(LanguageKey.Windows_DiskIsNull);
                return LanguageKey.FolderIsNull;
            }

            var defaultDisk = GetDefaultSaveDisk(alldisk);
            if (defaultDisk == null)
            {
                AppLogger3.LogWarn(LanguageKey.Windows_DiskIsNull);
                return LanguageKey.FolderIsNull;
            }

            var backupName = string.Empty;
            switch (backupType)
            {
                case BackupType.Disk:
                    backupName = this.DiskBackupName;
                    break;

                case BackupType.Files:
                    backupName = this.FileBackupName;
                    break;

                case BackupType.System:
                    backupName = this.BackupName;
                    break;
            }

            // The file name comes from the current name for this backup type. The base folder
            // below is filled in only when it is empty, so a folder chosen earlier wins over the
            // default partition.
            var backupFileName = BackupDataAccessHelper.Instance.GenerateDefaultTaskName(backupType, backupName);

            // For a backup type outside the three cases, result stays empty and is logged and
            // returned as is.
            var result = string.Empty;
            switch (backupType)
            {
                case BackupType.Disk:

                    // 装载的磁盘可能为空
                    if (string.IsNullOrEmpty(this.DiskBackupBaseFolder))
                    {
                        // The default folder name is joined straight onto the mount point with no
                        // separator added here. The result is stored in the field, so later calls
                        // reuse it instead of picking a disk again.
                        this.DiskBackupBaseFolder = defaultDisk.Mount_point + LanguageKey.DefaultSaveBackupFolderName;
                    }
                    result = Path.Combine(this.DiskBackupBaseFolder, backupFileName);
                    break;

                case BackupType.Files:

                    // 装载的磁盘可能为空
                    if (string.IsNullOrEmpty(this.FileBackupBaseFolder))
                    {
                        this.FileBackupBaseFolder = defaultDisk.Mount_point + LanguageKey.DefaultSaveBackupFolderName;
                    }
                    result = Path.Combine(this.FileBackupBaseFolder, backupFileName);
                    break;

                case BackupType.System:

                    // 装载的磁盘可能为空
                    if (string.IsNullOrEmpty(this.BackupBaseFolder))
                    {
                        this.BackupBaseFolder = defaultDisk.Mount_point + LanguageKey.DefaultSaveBackupFolderName;
                    }
                    result = Path.Combine(this.BackupBaseFolder, backupFileName);
                    break;
            }

            AppLogger3.LogInfo(LanguageKey.DefaultBackupFolder + result);

            return result;
        }
        catch (Exception ex)
        {
            AppLogger3.LogError(LanguageKey.Exception + ex.Message);
            return LanguageKey.FolderIsNull;
        }
    }

    /// <summary>
    /// 获取默认保存盘
    /// </summary>
    /// <returns></returns>
    private PartitionInfo GetDefaultSaveDisk(IEnumerable<DiskInfo> workDisk)
    {
        try
        {
            // Flattens the disks into one entry per partition and keeps each disk's flags with it.
            // A partition stays only if it has a mount point and a file system, and it is either
            // readable, writable and not read-only, or BitLocker-locked. In both cases it must not
            // be the system partition.
            var diskList = workDisk.Where(a => a.Partitions != null).SelectMany(a => a.Partitions, (disk, partition) =>
                 new
                 {
                     Partition = partition,
                     disk = disk,
                     IsSystemDisk = disk.Is_system_disk,
                     IsHaveSystemPartition = disk.Partitions.Any(x => x.Is_system_partition)
                 }).Where(arg => !string.IsNullOrEmpty(arg.Partition.Mount_point) && arg.Partition.File_system != null &&
                     (
                        (arg.Partition.Can_read && arg.Partition.Can_write && !arg.Partition.Is_readonly && !arg.Partition.Is_system_partition) ||
                        (arg.Partition.Bitlocker_status == BitLockerStatus.Lock && !arg.Partition.Is_system_partition)
                     )).ToList();

            // 先判空，因为没有数据，日志需要打印
            if (diskList == null || !diskList.Any())
            {
                AppLogger3.LogWarn(LanguageKey.Windows_DiskIsNull);
                return null;
            }

            // 非系统盘并且不包含系统分区的盘符
            var isSystemPartitionDiskCollect = diskList.Where(a => (a.IsSystemDisk == false) || (a.IsSystemDisk && !a.IsHaveSystemPartition)).ToList();

            if (isSystemPartitionDiskCollect.Any())
            {
                // Disks are ranked by the whole disk's Total_size, not by the partition's free
                // space. When one disk has several candidates, First keeps the earliest in
                // enumeration order, because OrderByDescending is a stable sort.
                var bigDisk = isSystemPartitionDiskCollect.OrderByDescending(a => a.disk.Total_size).First();

                AppLogger3.LogInfo(LanguageKey.DefaultSaveBackupDisk + bigDisk.Partition.Mount_point + LanguageKey.DiskIdle + FormatSize(bigDisk.Partition.Free_size) + LanguageKey.CompatibleDisk);

                return bigDisk.Partition;
            }
            else
            {
                var notFirstIsMaxCollection = diskList.Where(a => !a.IsSystemDisk).ToList();

                // 包含非系统盘
                if (notFirstIsMaxCollection.Any())
                {
                    var bigDisk = notFirstIsMaxCollection.OrderByDescending(a => a.disk.Total_size).First();

                    AppLogger3.LogInfo(LanguageKey.DefaultSaveBackupDisk + bigDisk.Partition.Mount_point + LanguageKey.DiskIdle + FormatSize(bigDisk.Partition.Free_size) + LanguageKey.CompatibleDisk);

                    return bigDisk.Partition;
                }
                else
                {
                    // As a last resort, any remaining candidate is taken, even one on the disk
                    // that holds the system partition. That is why this choice is logged as a
                    // warning rather than as info.
                    var bigDisk = diskList.OrderByDescending(a => a.disk.Total_size).First();

                    AppLogger3.LogWarn(LanguageKey.DefaultSaveBackupDisk + bigDisk.Partition.Mount_point + LanguageKey.DiskIdle + FormatSize(bigDisk.Partition.Free_size) + LanguageKey.CompatibleDisk);

                    return bigDisk.Partition;
                }
            }
        }
        catch (Exception ex)
        {
            AppLogger3.LogError(LanguageKey.Exception + ex.Message);
            return null;
        }
    }

    /// <summary>
    /// 格式化容量大小
    /// </summary>
    /// <param name="size"></param>
    /// <returns></returns>
    private string FormatSize(double size)
    {
        // The thresholds are successive powers of 1024, checked from largest to smallest. For
        // example, 3221225472 fails the first test and passes the second, so it is formatted as 3
        // with the GB pattern.
        var residue = size;

        if (residue >= 1.099511627776e+12)
            return string.Format(LanguageKey.XTB, residue / 1.099511627776e+12);
        if (residue >= 1.073741824e+09)
            return string.Format(LanguageKey.GB, residue / 1.073741824e+09);
        if (size >= 1048576)
            return string.Format(LanguageKey.MB, size / 1048576);
        if (size >= 1024)
            return string.Format(LanguageKey.KB, size / 1024);
        return string.Format(LanguageKey.Size, size);
    }

    /// <summary>
    /// 自动获取备份任务名
    /// </summary>
    /// <param name="backupName"></param>
    /// <param name="dir"></param>
    /// <returns></returns>
    public string GenerateUniqueFolderName(string backupName, string dir)
    {
        // The localized default name is read before the try block, so the catch path can still use
        // it.
        var defaultName = AppGlobals.Localizer.GetString("DefaultBackupName");

        try
        {
            //判断备份任务名是否为空
            if (string.IsNullOrEmpty(backupName))
            {
                //备份默认名+备份时间
                backupName = string.Format(LanguageKey.BackupDefaultNameWithTime, defaultName, DateTime.Now);
            }

            //验证数据，包含非法字符则替换为下划线 /:*?\"<>| \\
            //拼接默认任务名，如 test_1
            //如果存在同名的任务，或者已存在的压缩文件
            //任务名重新增加扩展名，依次递增 即 test_2

            var newBackupName = SanitizeFileName(backupName);//验证数据，包含非法字符则替换为下划线

            // The loop ends at the first suffix n for which neither a folder nor a .zip file named
            // name_n exists in dir. For example, if folder test_1 exists and test_2 is free, it
            // returns test_2.
            var i = 1;
            var defaultName_1 = string.Format("{0}_{1}", newBackupName, i);
            while (Directory.Exists(Path.Combine(dir, defaultName_1)) || File.Exists(Path.Combine(dir, defaultName_1 + ".zip")))
            {
                defaultName_1 = string.Format("{0}_{1}", newBackupName, i);
                i++;
            }

            AppLogger3.LogInfo(LanguageKey.GainDefaultName + defaultName_1);

            return defaultName_1;
        }
        catch (Exception ex)
        {
            // If an exception occurs, the timestamped default name is returned without sanitizing
            // and without a uniqueness check.
            AppLogger3.LogError(LanguageKey.Exception + ex.Message);

            //备份默认名+备份时间
            return string.Format(LanguageKey.BackupDefaultNameWithTime, defaultName, DateTime.Now);
        }
    }

    /// <summary>
    /// 获取无特殊字符字符串
    /// </summary>
    /// <param name="str"></param>
    /// <returns></returns>
    private string SanitizeFileName(string str)
    {
        // Used both for null or empty input and for input that becomes empty after trimming.
        var defaultName = AppGlobals.Localizer.GetString("DefaultBackupName");

        if (string.IsNullOrEmpty(str))
        {
            return defaultName;
        }

        //验证数据，包含非法字符则替换为下划线
        foreach (var c in Path.GetInvalidFileNameChars())
        {
            // Each character that Path.GetInvalidFileNameChars reports is replaced with an
            // underscore.
            str = str.Replace(c, '_');
        }

        // Whitespace is trimmed first and dots second. For example, " .a:b. " becomes ".a_b." and
        // then "a_b".
        str = str.Trim().Trim('.');

        if (string.IsNullOrEmpty(str))
        {
            str = defaultName;
        }

        return str;
    }

    /// <summary>
    /// 获取备份盘发送消息字符串
    /// </summary>
    public string BuildDiskBackupMessage(DiskInfo diskInfo, string fileSaveFolderPath, string sessionGUID, string backupGUID)
    {
        // Returns an empty string when the disk is null or has no partitions. Otherwise the
        // request always describes a full System backup of this one disk, and BuildBackDiskInfo is
        // given BackupType.System, so only the disk's system partitions are included.
        if (diskInfo?.Partitions?.Any() == true)
        {
            //获取管道模式的消息实体
            var requestMsg = new BaseLibCommunicationSendInfo<DiskBackUpPipeMsgSendInfo>()
            {
                Request_cmd = 9,//任务请求命令字
                Control_cmd = ControlCommand.Start,//任务开始command
                Module_id = BackupScenario.BackUpAndRestore,
                Has_data = true
            };

            //开始新的备份任务
            var diskBackUpPipeMsg = new DiskBackUpPipeMsgSendInfo()
            {
                Backup_type = BackupType.System,//备份类型 系统盘
                Backup_attr = BackUpAttr.FullBackUp,//备份属性 完整备份
                Backup_time = 0,//备份累计时间（秒），可以从快照中获取，新备份写0
                Compress_level = 4,//压缩级别，默认传正常，后续可依据用户选择进行赋值
                Base_backup_file_path = string.Empty,//基础备份的全路径，备份时指向上一个备份文件
                Backup_file_path = fileSaveFolderPath,//备份文件名，不能指定后缀
                Session_guid = sessionGUID,//作业或备份任务的GUID，因为此处要依据GUID进行保存或恢复，所以必须指定
                Backup_guid = backupGUID,
                File_spilt_size = (long)Math.Min(GetFileSplitSize(fileSaveFolderPath), long.MaxValue),
                Disk_infos = new List<BackDiskInfo>
                {
                    BuildBackDiskInfo(diskInfo, BackupType.System),
                }
            };

            // Data_size is the UTF-8 byte length of the payload serialized on its own with the
            // same serializer. The payload is then placed in the outer message, which is
            // serialized again as a whole.
            var diskInfoJson = SerializableHelper.SerializeJsonCaseName(diskBackUpPipeMsg);
            requestMsg.Data_size = Encoding.UTF8.GetByteCount(diskInfoJson);
            requestMsg.Data = diskBackUpPipeMsg;

            var strPipeMsg = SerializableHelper.SerializeJsonCaseName(requestMsg);

            //发送走通过接口调备份接口方式
            return strPipeMsg;
        }

        return string.Empty;
    }


    /// <summary>
    /// 获取备份文件分卷大小
    /// </summary>
    /// <param name="path"></param>
    /// <returns></returns>
    private ulong GetFileSplitSize(string path)
    {
        try
        {
            // A blank path, a path whose drive root can't be found, a non-FAT32 drive and any
            // exception all fall through to ulong.MaxValue - 1.
            if (string.IsNullOrWhiteSpace(path))
            {
                return ulong.MaxValue - 1;
            }
            else
            {
                string driveRoot = Path.GetPathRoot(path);

                if (string.IsNullOrEmpty(driveRoot))
                {
                    // A relative path has no root, so it is first resolved against the current
                    // directory.
                    path = Path.GetFullPath(path);
                    driveRoot = Path.GetPathRoot(path);
                }

                if (string.IsNullOrEmpty(driveRoot))
                {
                    return ulong.MaxValue - 1;
                }

                DriveInfo pathDriveInfo = new DriveInfo(driveRoot);

                string driveFormat = pathDriveInfo.DriveFormat;
                // Only a drive reporting FAT32, compared without regard to case, gets the smaller
                // split size, UInt32.MaxValue.
                if (!string.IsNullOrEmpty(driveFormat) && driveFormat.Equals("FAT32", StringComparison.OrdinalIgnoreCase))
                {
                    return UInt32.MaxValue;
                }
            }
        }
        catch (Exception ex)
        {
            AppLogger3.LogError("获取文件夹检查失败" + ex.Message);
        }
        return ulong.MaxValue - 1;
    }

    private BackDiskInfo BuildBackDiskInfo(DiskInfo diskInfo, BackupType backupType)
    {
        var disk = new BackDiskInfo()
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
            Signature = diskInfo.Signature,
            Part_infos = new List<BackPartitionInfo>(),
        };

        // For BackupType.Files, and any other type, the list stays empty, so the disk is described
        // with no partitions.
        List<PartitionInfo> partitions = new List<PartitionInfo>();
        switch (backupType)
        {
            case BackupType.Disk:
                // Disk backups take every readable partition, while system backups take only the
                // system partitions.
                partitions = diskInfo.Partitions.Where(a => a.Can_read).ToList();
                break;
            case BackupType.System:
                partitions = diskInfo.Partitions.Where(a => a.Is_system_partition).ToList();
                break;
            case BackupType.Files:
            default:
                break;
        }

        foreach (var partition in partitions)
        {
            var partInfo = new BackPartitionInfo();
            // Sector backup is used for any file system other than NTFS or exFAT. It is also used
            // when the BitLocker status is known and the volume is not unlocked or is addressed by
            // disk id. For example, NTFS that is unlocked and not addressed by disk id is not
            // backed up sector by sector, but FAT32 always is.
            partInfo.Is_sector_backup = (partition.System_type != FileSystemType.NTFS && partition.System_type != FileSystemType.exFAT)
                || (partition.Bitlocker_status != BitLockerStatus.Unknow &&
                (partition.Bitlocker_status != BitLockerStatus.Unlock || partition.Is_used_disk_id));
            // The volume path is left empty for partitions addressed by disk id, for unreadable
            // ones and for locked ones.
            partInfo.Volume_path = partition.Is_used_disk_id
                || !partition.Can_read || partition.Bitlocker_status == BitLockerStatus.Lock
                ? string.Empty : partition.Device_id;
            // Only trailing colons are removed from the mount point, so a value like "C:" becomes
            // "C".
            partInfo.Letter = partition.Mount_point.TrimEnd(':');
            partInfo.Filesys_type = partition.System_type;
            partInfo.Bitlocker_status = partition.Bitlocker_status;
            partInfo.Offset = partition.Disk_offset;
            partInfo.Used_size = (long)partition.Used_size;
            partInfo.Total_size = (long)partition.Total_size;
            partInfo.Volume_name = partition.Name;

            //如果是系统分区，则匹配系统版本号
            if (partition.Is_system_partition)
            {
                // A Windows version not matched below leaves Windows_version unset.
                switch (SystemInfo.GetWindowsVersionCode())
                {
                    case global::WindowsVersion.Vista:
                        partInfo.Windows_version = LanguageKey.Windows_Vista;
                        break;
                    case global::WindowsVersion.Win7:
                        partInfo.Windows_version = LanguageKey.Windows_Seven;
                        break;
                    case global::WindowsVersion.Win8:
                        partInfo.Windows_version = LanguageKey.Windows_Eight;
                        break;
                    case global::WindowsVersion.Win10:
                        partInfo.Windows_version = LanguageKey.WINDOWS_TEN;
                        break;
                    case global::WindowsVersion.Win11:
                        partInfo.Windows_version = LanguageKey.Windows_Eleven;
                        break;
                    default:
                        break;
                }
            }

            //启动类型属性
            int boot_type = 0;
            // On GPT disks, an ESP on the system disk gets 1, a system partition gets 2, and
            // anything else keeps 0.
            if (diskInfo.Dpt_type == PartitionTableType.GPT)
            {
                if (partition.Partition_type == PartitionType.ESP && diskInfo.Is_system_disk == true)
                {
                    boot_type = 1;
                }
                else if (partition.Is_system_partition == true)
                {
                    boot_type = 2;
                }
            }
            else if (diskInfo.Dpt_type == PartitionTableType.MBR)
            {
                // On MBR disks the value works like two bits: the boot indicator adds 1 and the
                // system flag adds 2. For example, an active system partition gets 3. Partition
                // table types other than GPT and MBR keep 0.
                if (partition.Boot_indicator == false && partition.Is_system_partition == false)
                {
                    boot_type = 0;
                }
                else if (partition.Boot_indicator == true && partition.Is_system_partition == false)
                {
                    boot_type = 1;
                }
                else if (partition.Boot_indicator == false && partition.Is_system_partition == true)
                {
                    boot_type = 2;
                }
                else if (partition.Boot_indicator == true && partition.Is_system_partition == true)
                {
                    boot_type = 3;
                }
            }

            partInfo.Boot_type = boot_type;

            disk.Part_infos.Add(partInfo);
        }

        return disk;
    }
}
