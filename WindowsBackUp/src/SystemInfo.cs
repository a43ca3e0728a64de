using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Management;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using Microsoft.VisualBasic.Devices;
using Microsoft.Win32;
using WindowsBackUp.Models;

/// <summary>
/// 系统信息工具类
/// </summary>
public static class SystemInfo
{
    public static string cachedSerialNumber;

    private static readonly Computer _computer = new();

    /// <summary>
    /// 读取本机注册表中的指定值
    /// </summary>
    /// <returns>读取到的值，失败返回空字符串</returns>
    public static string ReadMachineRegistryValue()
    {
        try
        {
            using (var machineKey = Registry.LocalMachine)
            using (var key = machineKey.OpenSubKey(ExecutionGuard.aup(249301159), false))
            {
                return key.GetValue(ExecutionGuard.aup(249301121)).ToString();
            }
        }
        catch
        {
            // ignored
        }

        return string.Empty;
    }

    /// <summary>
    /// 获取当前Windows版本
    /// </summary>
    /// <returns>返回当前Windows版本的枚举类型</returns>
    public static WindowsVersion GetWindowsVersionCode()
    {
        // Unrecognised versions, including anything older than Windows 7, fall back to Win10.
        var arch = WindowsVersion.Win10;
        var ver = Environment.OSVersion.Version;

        // The build check must come first because Windows 11 still reports major version 10.
        if (ver.Build >= 22000) //Windows 11
            arch = WindowsVersion.Win11;
        else if (ver.Major == 10)
            arch = WindowsVersion.Win10;
        else if (ver.Major == 6 && ver.Minor == 3) //Windows 8.1
            arch = WindowsVersion.Win81;
        else if (ver.Major == 6 && ver.Minor == 2) //Windows 8.0
            arch = WindowsVersion.Win8;
        else if (ver.Major == 6 && ver.Minor == 1) //Windows 7
            arch = WindowsVersion.Win7;

        return arch;
    }

    /// <summary>
    /// 获取Windows系统的类型字符串表示
    /// </summary>
    /// <returns>返回表示Windows系统类型的字符串</returns>
    public static string GetWindowsVersionName()
    {
        // Unrecognised versions, including anything older than Windows 7, produce an empty string.
        var sysType = string.Empty;
        var ver = Environment.OSVersion.Version;

        if (ver.Build >= 22000) //Windows 11
            sysType = "win11";
        else if (ver.Major == 10)
            sysType = "win10";
        else if (ver.Major == 6 && ver.Minor == 3) //Windows 8.1
            sysType = "win81";
        else if (ver.Major == 6 && ver.Minor == 2) //Windows 8.0
            sysType = "win8";
        else if (ver.Major == 6 && ver.Minor == 1) //Windows 7
            sysType = "win7";

        return sysType;
    }

    /// <summary>
    /// 获取Windows系统的安装日期
    /// </summary>
    /// <returns>返回系统的安装日期(DateTime类型)</returns>
    public static DateTime GetInstallDate()
    {
        object dataValue = null;
        var seconds = 0;
        using (var key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion"))
        {
            if (key != null)
            {
                // InstallDate holds seconds since the Unix epoch in UTC. The result is converted
                // to local time.
                dataValue = key.GetValue("InstallDate");
                if (dataValue != null)
                {
                    seconds = Convert.ToInt32(dataValue);
                    var dtStart = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
                    var toNow = dtStart.AddSeconds(seconds);
                    return toNow.ToLocalTime();
                }
            }
        }

        // DateTime.MinValue marks a missing key or value. The age methods below test for it and
        // return 0.
        return DateTime.MinValue;
    }

    /// <summary>
    /// 获取从系统安装至当前的时间（Days）
    /// </summary>
    /// <returns></returns>
    public static int GetInstallAgeInDays()
    {
        var installDate = GetInstallDate();
        if (installDate == DateTime.MinValue)
            return 0;
        // Days truncates, so an age of 36 hours gives 1.
        return (DateTime.Now - installDate).Days;
    }

    /// <summary>
    /// 获取从系统安装至当前的时间（秒）
    /// </summary>
    /// <returns></returns>
    public static long GetInstallAgeInSeconds()
    {
        var installDate = GetInstallDate();
        if (installDate == DateTime.MinValue)
            return 0L;
        // The cast drops fractional seconds.
        return (long)(DateTime.Now - installDate).TotalSeconds;
    }

    /// <summary>
    /// 获取已安装软件的数量
    /// </summary>
    /// <returns></returns>
    public static int CountInstalledPrograms()
    {
        var count = 0;
        // The 64-bit and 32-bit registry views are counted separately. Each subkey counts as one
        // program, whether or not it has a display name.
        var keys = new string[]
        {
            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall",
            @"SOFTWARE\Wow6432Node\Microsoft\Windows\CurrentVersion\Uninstall"
        };

        foreach (var tempKey in keys)
        {
            using (var rootKey = Registry.LocalMachine.OpenSubKey(tempKey))
            {
                if (rootKey != null)
                    count += rootKey.GetSubKeyNames().Length;
            }
        }

        // Only the current user's per-user entries are added. Other profiles are not counted.
        using (var userKey = Registry.CurrentUser.OpenSubKey(
                   @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall"))
        {
            if (userKey != null)
                count += userKey.GetSubKeyNames().Length;
        }

        return count;
    }

    /// <summary>
    /// 获取系统磁盘所在的磁盘已使用的空间
    /// </summary>
    /// <returns>返回系统磁盘所在的磁盘已使用空间，如果没有找到则返回0.0</returns>
    public static double GetSystemDiskTotalSize()
    {
        // A null disk list or no system disk gives a total of 0.
        var systemDisk = PipeClient.GetInstance().CloneDisks()?
            .FirstOrDefault(p => p.Is_system_disk);

        double totalUsed = systemDisk?.Partitions?.Sum(p => p.Used_size) ?? 0;

        double diskUsed = 0;
        if (totalUsed > 0)
            double.TryParse(SizeFormatter.FormatAdaptive(totalUsed, 1, FormatFlags.B, false), out diskUsed);

        return diskUsed;
    }

    /// <summary>
    /// 是否使用交流电源（无电池或电池状态未知）
    /// </summary>
    /// <returns></returns>
    public static bool IsOnAcPower()
    {
        if (GetSystemPowerStatus(out var status))
        {
            // AcLineStatus is not read. BatteryFlag 128 means no system battery and 255 means
            // unknown status, so a machine with a working battery returns false even when plugged
            // in.
            return status.BatteryFlag == 128 || status.BatteryFlag == 255;
        }

        return false;
    }

    /// <summary>
    /// The layout must match the Win32 SYSTEM_POWER_STATUS structure: four bytes, then two DWORDs.
    /// Do not reorder or resize the fields.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct PowerStatus
    {
        public byte AcLineStatus;
        public byte BatteryFlag;
        public byte BatteryLifePercent;
        public byte Reserved1;
        public uint BatteryLifeTime;
        public uint BatteryFullLifeTime;
    }

    /// <summary>
    /// 获取当前系统的电源状态
    /// </summary>
    /// <param name="status">返回系统电源状态的输出参数</param>
    /// <returns>布尔值，表示获取电源状态是否成功</returns>
    [DllImport("kernel32.dll", EntryPoint = "GetSystemPowerStatus")]
    public static extern bool GetSystemPowerStatus(out PowerStatus status);

    public static long GetWorkingSetSize()
    {
        try
        {
            using var proc = Process.GetCurrentProcess();
            return proc.WorkingSet64;
        }
        catch
        {
        }

        // Any failure reading the process is reported as 0.
        return 0;
    }

    /// <summary>
    /// 重命名文件
    /// </summary>
    /// <param name="oldName">原文件名</param>
    /// <param name="newName">新文件名</param>
    public static void RenameFileSafely(string oldName, string newName)
    {
        try
        {
            // RenameFile expects a bare file name as newName, not a path. Every exception is
            // swallowed, so callers cannot tell whether the rename happened.
            _computer?.FileSystem?.RenameFile(oldName, newName);
        }
        catch
        {
            // ignored
        }
    }

    /// <summary>
    /// 查找可用的驱动器来存储指定大小的数据
    /// </summary>
    /// <param name="dataSize">要存储的数据大小</param>
    /// <param name="needSpace">输出参数，表示当前驱动器空间不足所需的额外空间</param>
    /// <param name="firstDrive">首选驱动器的名称，为空则自动选择</param>
    /// <returns>可用驱动器的名称，如果找不到则返回空字符串</returns>
    public static string FindBackupDrive(long dataSize, out long needSpace, string firstDrive)
    {
        // needSpace stays 0 unless the chosen drive is short. An empty return with 0 means no
        // drive was found.
        needSpace = 0L;

        try
        {
            var drives = DriveInfo.GetDrives();
            
            // 只有一个磁盘时直接使用
            if (drives.Length == 1)
            {
                // The single-drive case skips the type, physical-disk and writability checks.
                if (drives[0].AvailableFreeSpace < dataSize)
                {
                    // For example, 50 GB of data against 30 GB free gives needSpace of 20 GB.
                    needSpace = dataSize - drives[0].AvailableFreeSpace;
                }
                return drives[0].Name;
            }

            // 步骤1：获取所有物理磁盘和SSD上逻辑磁盘的DeviceID
            var physicalDeviceIds = GetPhysicalDeviceIds();

            // 步骤2：筛选出本地固定磁盘（排除USB、网络驱动器、光驱等）
            var candidateDrives = drives
                .Where(drive => 
                    drive.DriveType == DriveType.Fixed && // 逻辑磁盘必须是本地固定磁盘
                    physicalDeviceIds.Any(id => drive.Name.StartsWith(id, StringComparison.OrdinalIgnoreCase))) // 必须映射到物理磁盘或SSD
                .OrderByDescending(drive => drive.AvailableFreeSpace)
                .ToList();

            // 优先匹配指定的第一驱动器
            if (!string.IsNullOrWhiteSpace(firstDrive))
            {
                // This comparison is case-sensitive, so "D" matches "D:\" but "d" does not.
                var firstDriveList = candidateDrives.Where(d => d.Name.StartsWith(firstDrive)).ToList();
                if (firstDriveList.Count > 0)
                {
                    // If the preferred drive is not among the candidates, every candidate stays
                    // eligible.
                    candidateDrives = firstDriveList;
                }
            }

            // 步骤3：测试可写入性（确保真实可写）
            foreach (var drive in candidateDrives)
            {
                try
                {
                    // 尝试创建并删除临时文件
                    var tempPath = Path.Combine(drive.Name, Guid.NewGuid().ToString("N"));
                    // Creating and deleting a GUID-named directory proves real write access. Any
                    // failure moves on to the next drive.
                    Directory.CreateDirectory(tempPath);
                    Directory.Delete(tempPath, recursive: true
                    );
                    
                    // A writable drive is returned even when it is too small. Callers must check
                    // needSpace.
                    if (drive.AvailableFreeSpace < dataSize)
                    {
                        needSpace = dataSize - drive.AvailableFreeSpace;
                    }

                    return drive.Name;
                }
                catch
                {
                    /* 当前磁盘不可写入，尝试下一个 */
                }
            }
        }
        catch
        {
            // ignored
        }

        return string.Empty;
    }

    /// <summary>
    /// 获取所有物理磁盘（HDD + SSD）上逻辑磁盘的DeviceID列表。
    /// </summary>
    /// <returns>包含所有物理磁盘/SSD上逻辑磁盘DeviceID的列表。</returns>
    private static List<string> GetPhysicalDeviceIds()
    {
        try
        {
            // The chain goes from physical disk to partitions to logical disks. Any exception
            // discards the whole list. Without the list, no drive qualifies.
            var searcher = new ManagementClass("Win32_DiskDrive");

            // 查询所有物理磁盘（无论容量和类型）
            var physicalDeviceIds = searcher.GetInstances()
                .Cast<ManagementObject>()
                .Where(disk => disk["PNPDeviceID"] != null) // 确保有设备ID
                .SelectMany(disk => disk.GetRelated("Win32_DiskPartition").Cast<ManagementObject>())
                .SelectMany(partition => partition.GetRelated("Win32_LogicalDisk").Cast<ManagementBaseObject>())
                .Select(logicalDisk => logicalDisk["DeviceID"].ToString())
                .ToList();

            return physicalDeviceIds;
        }
        catch
        {
            // ignored
        }

        return new List<string>();
    }

    /// <summary>
    /// 计算文件的MD5哈希值
    /// </summary>
    /// <param name="filePath">文件完整路径</param>
    /// <returns>MD5哈希值（小写字符串），文件不存在返回空字符串</returns>
    public static string ComputeFileMd5(string filePath)
    {
        // 检查文件是否存在
        if (!File.Exists(filePath))
            return string.Empty;

        try
        {
            // 1. 创建MD5实例（using确保资源释放）
            using var md5 = MD5.Create();
            // 2. 以只读模式打开文件，读取字节流计算MD5
            using var fileStream = File.OpenRead(filePath); // 自动释放文件流
            // 3. 计算MD5哈希值（byte数组）
            var hashBytes = md5.ComputeHash(fileStream);
            // 4. 将字节数组转换为16进制字符串（标准MD5格式）
            var sb = new StringBuilder();
            // "x2" writes each of the 16 bytes as two hex digits, giving 32 characters.
            for (var i = 0; i < hashBytes.Length; i++)
                sb.Append(hashBytes[i].ToString("x2")); // 转换为两位16进制，小写

            return sb.ToString().ToLower(); // 确保最终为小写字符串
        }
        catch (Exception e)
        {
            // 文件占用、权限不足等异常
            AppLogger3.LogError(e);
        }

        // An empty string covers both a missing file and a read failure.
        return string.Empty;
    }

    /// <summary>
    /// 获取硬件序列号（结果会被缓存）
    /// </summary>
    /// <returns>序列号字符串，如果没有找到则返回空字符串</returns>
    public static string GetBoardSerialNumber()
    {
        try
        {
            // Only a non-empty serial is cached. A failed lookup queries WMI again on the next
            // call.
            if (!string.IsNullOrEmpty(cachedSerialNumber))
                return cachedSerialNumber;

            var mc = new ManagementClass("Win32_Processor");
            foreach (var o in mc.GetInstances())
            {
                var mo = (ManagementObject)o;
                // A null IsPrimary makes the cast throw, which ends in the empty-string return.
                if ((bool)mo["IsPrimary"])
                {
                    cachedSerialNumber = mo["ProcessorId"].ToString()
                        .Replace("-", string.Empty);
                    return cachedSerialNumber;
                }
            }
        }
        catch
        {
            // ignored
        }

        return string.Empty;
    }

    /// <summary>
    /// 获取系统硬盘和CPU
    /// </summary>
    /// <returns>返回一个字符串，包含CPU频率、核心数、CPU名称、硬盘类型和硬盘容量</returns>
    public static string GetSystemHardwareInfo()
    {
        // CPU名称
        var name = ExecutionGuard.aup(249323360);
        // CPU核心数量
        var num = ExecutionGuard.aup(249323360);
        // CPU频率
        var freq = ExecutionGuard.aup(249323360);
        // 硬盘类别
        var diskType = ExecutionGuard.aup(249323360);
        // 硬盘容量
        var diskSize = ExecutionGuard.aup(249323360);
        try
        {
            // 获取CPU频率
            using (var mc = new ManagementObject(ExecutionGuard.aup(249301495)))
            {
                // The raw value is divided by 1000 to give GHz, so 3400 becomes 3.4.
                if (double.TryParse(mc[ExecutionGuard.aup(249301457)].ToString(), out var dFreq))
                {
                    // 将CPU频率转换为GHz
                    var freqGhz = dFreq / 1000.0;
                    freq = freqGhz.ToString(ExecutionGuard.aup(249322330)) + ExecutionGuard.aup(249301433);
                }

                if (int.TryParse(mc[ExecutionGuard.aup(249301423)].ToString(), out var cores))
                {
                    num = cores.ToString();
                }
            }

            // 获取CPU名称
            using (var searcher = new ManagementObjectSearcher(ExecutionGuard.aup(249301403)))
            {
                // With several processors, the last one's name wins.
                foreach (var o in searcher.Get())
                    name = ((ManagementObject)o)[ExecutionGuard.aup(249301170)].ToString();
            }

            // 获取硬盘类别和容量
            using (var diskSearcher = new ManagementObjectSearcher(ExecutionGuard.aup(249301570)))
            {
                // The last disk with a parseable size wins. Size and type are set together so they
                // always describe the same disk.
                foreach (ManagementObject disk in diskSearcher.Get())
                {
                    if (long.TryParse(disk[ExecutionGuard.aup(249301733)]?.ToString(), out var size))
                    {
                        // Bytes are converted to GiB before formatting. For
                        // example, 500107862016 bytes is 465.76.
                        var sizeGb = size / 1024d / 1024d / 1024d;
                        diskSize = sizeGb.ToString(ExecutionGuard.aup(249322360));
                        diskType = disk[ExecutionGuard.aup(249301170)].ToString();
                    }
                }
            }
        }
        catch
        {
            // ignored
        }

        // The order is frequency, cores, name, disk type, disk size, all joined by one separator.
        var info = freq + ExecutionGuard.aup(249326136) + num + ExecutionGuard.aup(249326136) + name +
                   ExecutionGuard.aup(249326136) + diskType + ExecutionGuard.aup(249326136) + diskSize;
        AppLogger3.LogInfo(ExecutionGuard.aup(249301716) + info);
        return info;
    }
}
