/*
 * Helpers for finding and describing backup data on local drives. BackupDiscovery loads a saved
 * settings object when the type is first used, then scans drive letters to find which volume holds
 * the backup marker file or backup image, recording the result in shared static state (config,
 * backupRoot, matchFound). It can also build a fresh settings object tied to a disk's identity and
 * write a marker file for it. StatusFormatter turns progress counts and sizes into text and report
 * objects, SharedMemoryStream reads from an existing named memory map, and JsonValueFinder pulls
 * one value out of JSON text.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.MemoryMappedFiles;
using System.Linq;
using System.Text;
using System.Threading;

public static partial class StatusFormatter
{
    /// <summary>
    /// Null, empty, whitespace or ordinally equal input all give the same text. Any other
    /// difference, including case alone, gives the second text.
    /// </summary>
    public static string CompareStrings(string first, string second)
    {
        if (string.IsNullOrWhiteSpace(first))
        {
            return StringResources.eco(1379999764);
        }

        if (string.Equals(first, second, StringComparison.Ordinal))
        {
            return StringResources.eco(1379999764);
        }

        return StringResources.eco(1379999854);
    }

    /// <summary>
    /// Counts are clamped before the checks, so total -5 becomes 0, and processed 15 with total 10
    /// becomes 10. Failure wins over everything else. With total 10 and processed 3 the in-progress
    /// text is chosen. Processed equal to a positive total gives the completed text even when
    /// finished is false. When nothing was processed, finished decides between pending and
    /// completed.
    /// </summary>
    public static string DescribeProgress(bool failed, bool finished, long total, long processed)
    {
        long totalCount = Math.Max(0L, total);
        long doneCount = Math.Min(Math.Max(0L, processed), totalCount);
        if (failed)
        {
            return StringResources.eco(1380022065);
        }
        if (doneCount > 0L && doneCount < totalCount)
        {
            return StringResources.eco(1380023040);
        }
        if (totalCount > 0L && doneCount == totalCount)
        {
            return StringResources.eco(1379993568);
        }
        if (!finished)
        {
            return StringResources.eco(1379993581);
        }
        return StringResources.eco(1379993568);
    }

    /// <summary>
    /// Negative counts become 0 first. When skipped is true, the two per-kind counts are zeroed and
    /// their sum goes to the third slot. For example, first 3, second -2 and skipped gives 0, 0 and
    /// 3. The size is stored in whole megabytes.
    /// </summary>
    public static SizeReport CreateSizeReport(bool skipped, int firstCount, int secondCount, long sizeInBytes)
    {
        int first = Math.Max(0, firstCount);
        int second = Math.Max(0, secondCount);
        SizeReport report = new SizeReport();
        report.SetFileCount(skipped ? 0 : first);
        report.SetDirCount(skipped ? 0 : second);
        report.SetFailedCount(skipped ? first + second : 0);
        report.SetSizeInMegabytes(BytesToMegabytes(sizeInBytes));
        return report;
    }

    public static bool AcceptAll(int first, int second, int third)
    {
        return true;
    }

    public static string FormatBytes(long bytes)
    {
        if (bytes >= 0L)
        {
            return Math.Max(0L, bytes).ToString(System.Globalization.CultureInfo.InvariantCulture);
        }
        return StringResources.eco(1380023089);
    }

    public static TaskState SummarizeDisks(IEnumerable<FileEntry> entries)
    {
        return SummarizeDisksWithFallback(entries, false);
    }

    /// <summary>
    /// A null sequence is treated as empty. The filter delegates are created from the shared
    /// FilterCache instance on first use and reused on later calls. When the where-filter selects
    /// nothing, the flag takes emptyResult, because All on an empty list would always be true.
    /// Count and index are two separate counts over the selected entries.
    /// </summary>
    public static TaskState SummarizeDisksWithFallback(IEnumerable<FileEntry> entries, bool emptyResult)
    {
        IEnumerable<FileEntry> source = entries ?? Enumerable.Empty<FileEntry>();
        List<FileEntry> selected = source.Where(FilterCache.WhereFilter ?? (FilterCache.WhereFilter = FilterCache.Instance.doe)).ToList();

        TaskState state = new TaskState();
        bool flag = selected.Count > 0
            ? selected.All(FilterCache.AllFilter ?? (FilterCache.AllFilter = FilterCache.Instance.dof))
            : emptyResult;
        state.SetFlag(flag);
        state.SetCount(selected.Count(FilterCache.CountFilter ?? (FilterCache.CountFilter = FilterCache.Instance.dog)));
        state.SetIndex(selected.Count(FilterCache.CountInvalidFilter ?? (FilterCache.CountInvalidFilter = FilterCache.Instance.doh)));
        return state;
    }

    /// <summary>
    /// The primary is used only when it exists and its flag is set. Otherwise the fallback is
    /// returned as is. A null fallback is replaced by a new state with a false flag and zero
    /// counts, so callers never get null.
    /// </summary>
    public static TaskState ChooseResult(TaskState primary, TaskState fallback)
    {
        if (primary != null && primary.GetFlag())
        {
            return primary;
        }

        TaskState result = fallback;
        if (fallback == null)
        {
            result = new TaskState();
            result.SetFlag(false);
            result.SetCount(0);
            result.SetIndex(0);
        }

        return result;
    }

    /// <summary>
    /// Rounds up to whole mebibytes: 0 bytes gives 0, 1 byte gives 1, and 1048577 bytes gives 2.
    /// Any negative size returns -1 as a marker.
    /// </summary>
    private static int BytesToMegabytes(long bytes)
    {
        if (bytes < 0L)
        {
            return -1;
        }
        return (int)Math.Ceiling(bytes / 1048576.0);
    }

    [Serializable]
    private sealed partial class FilterCache
    {
        public static Func<FileEntry, bool> WhereFilter;
        public static Func<FileEntry, bool> AllFilter;
        public static Func<FileEntry, bool> CountFilter;
        public static Func<FileEntry, bool> CountInvalidFilter;
        public static readonly FilterCache Instance = new FilterCache();

        internal bool doe(FileEntry entry) => entry != null;

        internal bool dof(FileEntry entry) => !string.IsNullOrWhiteSpace(entry.Path);

        internal bool dog(FileEntry entry) => !entry.IsFolder;

        internal bool doh(FileEntry entry) => entry.IsFolder;
    }
}

/// <summary>
/// Settings with three string values, mapped to snake_case member names for data-contract
/// serialization.
/// </summary>
public sealed class BackupConfig
{
    private string backupGuid;
    private string sessionGuid;
    private string specificTaskId;

    [System.Runtime.Serialization.DataMember(Name = "backup_guid")]
    public string BackupGuid
    {
        get
        {
            return backupGuid;
        }
        set
        {
            backupGuid = value;
        }
    }

    [System.Runtime.Serialization.DataMember(Name = "session_guid")]
    public string SessionGuid
    {
        get
        {
            return sessionGuid;
        }
        set
        {
            sessionGuid = value;
        }
    }

    [System.Runtime.Serialization.DataMember(Name = "specific_task_id")]
    public string SpecificTaskId
    {
        get
        {
            return specificTaskId;
        }
        set
        {
            specificTaskId = value;
        }
    }
}

/// <summary>
/// Opens a named memory map that another process must already have created. Reads and seeks all go
/// through one view stream, so they share a single current position.
/// </summary>
public sealed class SharedMemoryStream
{
    private MemoryMappedFile mappedFile;
    private readonly MemoryMappedViewStream viewStream;

    public SharedMemoryStream(string mapName, long capacity = 3686424L)
    {
        try
        {
            mappedFile = MemoryMappedFile.OpenExisting(mapName, MemoryMappedFileRights.ReadWrite);
        }
        catch (FileNotFoundException)
        {
            mappedFile = null;
        }
        if (mappedFile == null)
        {
            Thread.Sleep(1000);
            mappedFile = MemoryMappedFile.OpenExisting(mapName, MemoryMappedFileRights.ReadWrite);
        }

        // The view covers capacity bytes from the start of the map. Seek offsets and read counts
        // are relative to this view.
        viewStream = mappedFile.CreateViewStream(0L, capacity, MemoryMappedFileAccess.ReadWrite);
    }

    public MemoryMappedFile GetMappedFile()
    {
        return mappedFile;
    }

    public void SeekTo(long offset, SeekOrigin origin)
    {
        viewStream.Seek(offset, origin);
    }

    public int ReadBytes(byte[] buffer, int offset, int count)
    {
        return viewStream.Read(buffer, offset, count);
    }

    /// <summary>
    /// Disposes the view before the map that backs it. The view reference is kept, so later reads
    /// or seeks hit a disposed stream.
    /// </summary>
    public void Release()
    {
        viewStream?.Dispose();
        mappedFile?.Dispose();
        mappedFile = null;
    }
}

public static partial class BackupDiscovery
{
    /// <summary>
    /// Shared state for every discovery method. ScanDrivesForBackup replaces config,
    /// LocateBackupFile changes its backup path, and the drive methods write backupRoot and
    /// matchFound.
    /// </summary>
    private static WindowsBackUp.Helper.PEConfigInfo config;
    private static string configPath;
    private static bool configLoaded;
    private static string backupRoot;
    private static bool matchFound;

    /// <summary>
    /// Runs once, before any member is used, so the settings file is read from the current
    /// directory as it stands at that moment.
    /// </summary>
    static BackupDiscovery()
    {
        backupRoot = string.Empty;
        matchFound = false;
        SetConfigLoaded(LoadConfig());
    }

    public static WindowsBackUp.Helper.PEConfigInfo GetConfig()
    {
        return config;
    }

    private static void SetConfig(WindowsBackUp.Helper.PEConfigInfo value)
    {
        config = value;
    }

    public static string GetConfigPath()
    {
        return configPath;
    }

    private static void SetConfigPath(string value)
    {
        configPath = value;
    }

    public static bool IsConfigLoaded()
    {
        return configLoaded;
    }

    private static void SetConfigLoaded(bool value)
    {
        configLoaded = value;
    }

    public static string GetBackupRoot()
    {
        return backupRoot;
    }

    public static void SetBackupRoot(string value)
    {
        backupRoot = value;
    }

    public static bool IsMatchFound()
    {
        return matchFound;
    }

    private static void SetMatchFound(bool value)
    {
        matchFound = value;
    }

    /// <summary>
    /// Returns true when no settings file is found, when the file yields null, or when an exception
    /// occurs. Otherwise it returns true only if no drive passes both DriveFilters delegates. A
    /// missing file leaves config unchanged.
    /// </summary>
    private static bool LoadConfig()
    {
        try
        {
            SetConfigPath(Path.Combine(Environment.CurrentDirectory, StringResources.eco(1380009648)));
            if (File.Exists(GetConfigPath()))
            {
                using (FileStream stream = new FileStream(GetConfigPath(), FileMode.Open, FileAccess.Read, FileShare.Read))
                using (StreamReader reader = new StreamReader(stream, Encoding.UTF8))
                {
                    SetConfig(WindowsBackUp.Helper.SerializableHelper.DerializeJson<WindowsBackUp.Helper.PEConfigInfo>(reader.ReadToEnd()));
                }
            }

            if (GetConfig() == null)
            {
                NLog.LogManager.GetCurrentClassLogger().Info(StringResources.eco(1380009555));
                return true;
            }

            return !DriveInfo.GetDrives()
                .Where(DriveFilters.HasGuidFilter ?? (DriveFilters.HasGuidFilter = DriveFilters.Instance.dpd))
                .Any(DriveFilters.IsReadyFilter ?? (DriveFilters.IsReadyFilter = DriveFilters.Instance.dpe));
        }
        catch (Exception ex)
        {
            NLog.LogManager.GetCurrentClassLogger().Error<Exception>(ex);
            return true;
        }
    }

    /// <summary>
    /// Every drive that holds a settings file is examined in turn, and each one overwrites config.
    /// A drive matches when the loaded ID equals the disk's fix GUID. In that case every drive is
    /// then checked for the marker file, and the last hit wins. The method returns true even if no
    /// marker file is found. Without an ID match, the first drive holding the marker file sets the
    /// root and returns true. Errors are logged and give false.
    /// </summary>
    public static bool ScanDrivesForBackup()
    {
        bool found = false;
        try
        {
            List<string> drives = TS.Common.Helper.DiskDrive.DiskDevice.GetAllDriveLetters() ?? new List<string>();
            if (CollectionHelpers.HasItems<string>(drives))
            {
                foreach (string drive in drives)
                {
                    string configFile = Path.Combine(drive, StringResources.eco(1380009648));
                    if (!File.Exists(configFile))
                    {
                        continue;
                    }

                    AppLogger3.LogInfo(StringResources.eco(1380009597) + configFile);
                    using (FileStream stream = new FileStream(configFile, FileMode.Open, FileAccess.Read, FileShare.Read))
                    using (StreamReader reader = new StreamReader(stream, Encoding.UTF8))
                    {
                        SetConfig(WindowsBackUp.Helper.SerializableHelper.DerializeJson<WindowsBackUp.Helper.PEConfigInfo>(reader.ReadToEnd()));
                        AppLogger3.LogInfo(StringResources.eco(1380009495) + GetConfig()?.ID);
                        if (GetConfig() != null)
                        {
                            // The device path is built from a fixed prefix and the drive letter
                            // with one fixed substring removed.
                            using (TS.Common.Helper.DiskDrive.DiskDevice disk = new TS.Common.Helper.DiskDrive.DiskDevice(StringResources.eco(1380009481) + drive.Replace(StringResources.eco(1379995005), string.Empty), true))
                            {
                                // The serial number and layout GUID are only logged. Only the fix
                                // GUID takes part in the match below.
                                string serialNumber = disk.QueryDiskSerialNumber();
                                AppLogger3.LogInfo(StringResources.eco(1380009526) + serialNumber);
                                string layoutGuid = disk.QueryDiskLayoutGuid();
                                AppLogger3.LogInfo(StringResources.eco(1380009519) + layoutGuid);
                                string fixGuid = disk.QueryDiskFixGuid();
                                AppLogger3.LogInfo(StringResources.eco(1380009922) + fixGuid);
                                if (GetConfig().ID == fixGuid)
                                {
                                    foreach (string candidate in drives)
                                    {
                                        string guidFile = Path.Combine(candidate, StringResources.eco(1380018708), StringResources.eco(1380009968), StringResources.eco(1380009953), GetConfig().GuidFileName);
                                        if (File.Exists(guidFile))
                                        {
                                            SetBackupRoot(Path.GetPathRoot(guidFile));
                                        }
                                    }

                                    found = true;
                                    SetMatchFound(true);
                                    return found;
                                }
                            }
                        }

                        // Runs when the ID did not match, and looks for the marker file on any
                        // drive. A null config moves on to the next drive.
                        if (GetConfig() == null)
                        {
                            continue;
                        }
                        foreach (string candidate in drives)
                        {
                            string guidFile = Path.Combine(candidate, StringResources.eco(1380018708), StringResources.eco(1380009968), StringResources.eco(1380009953), GetConfig().GuidFileName);
                            if (File.Exists(guidFile))
                            {
                                SetBackupRoot(Path.GetPathRoot(guidFile));
                                AppLogger3.LogInfo(StringResources.eco(1380009964) + guidFile);
                                found = true;
                                SetMatchFound(true);
                                return found;
                            }
                        }
                    }
                }
            }

            return found;
        }
        catch (Exception ex)
        {
            NLog.LogManager.GetCurrentClassLogger().Error<Exception>(ex);
            return false;
        }
    }

    /// <summary>
    /// The backup root is cleared first, so it stays empty if nothing qualifies. A drive holding
    /// the marker file for the loaded config wins at once. Otherwise, among drives that have both
    /// fixed folders, the one with the most used space is kept. For example, if C uses 50 GB and D
    /// uses 80 GB, D is chosen.
    /// </summary>
    public static void FindBestBackupDrive()
    {
        try
        {
            SetBackupRoot(string.Empty);
            string bestDrive = string.Empty;
            long bestUsedSpace = 0L;
            List<string> drives = TS.Common.Helper.DiskDrive.DiskDevice.GetAllDriveLetters() ?? new List<string>();
            if (CollectionHelpers.HasItems<string>(drives))
            {
                foreach (string drive in drives)
                {
                    if (GetConfig() != null)
                    {
                        string guidFile = Path.Combine(drive, StringResources.eco(1380018708), StringResources.eco(1380009968), StringResources.eco(1380009953), GetConfig().GuidFileName);
                        if (File.Exists(guidFile))
                        {
                            SetBackupRoot(Path.GetPathRoot(guidFile));
                            return;
                        }
                    }

                    bool hasBackupFolder = Directory.Exists(Path.Combine(drive, StringResources.eco(1380018708)));
                    bool hasSecondFolder = Directory.Exists(Path.Combine(drive, StringResources.eco(1380009871)));
                    // The non-short-circuit & means both directory checks always run.
                    if (hasBackupFolder & hasSecondFolder)
                    {
                        // Zero works as an unset value here. The first candidate is always taken,
                        // and a candidate with zero used space is replaced by the next one
                        // whatever its size.
                        if (bestUsedSpace == 0L)
                        {
                            bestDrive = drive;
                            DriveInfo info = new DriveInfo(drive);
                            bestUsedSpace = info.TotalSize - info.TotalFreeSpace;
                        }
                        else
                        {
                            DriveInfo info = new DriveInfo(drive);
                            long usedSpace = info.TotalSize - info.TotalFreeSpace;
                            if (usedSpace > bestUsedSpace)
                            {
                                bestDrive = drive;
                                bestUsedSpace = usedSpace;
                            }
                        }
                    }
                }

                if (!string.IsNullOrWhiteSpace(bestDrive))
                {
                    SetBackupRoot(bestDrive);
                    AppLogger3.LogInfo(StringResources.eco(1380009915) + GetBackupRoot());
                }
            }
        }
        catch (Exception ex)
        {
            NLog.LogManager.GetCurrentClassLogger().Error<Exception>(ex);
        }
    }

    /// <summary>
    /// If the saved backup path exists it is kept. Otherwise the part after its root is tried on
    /// every drive. For example, E:\Backups\a.img becomes Backups\a.img, which is then tried as
    /// F:\Backups\a.img. The first hit rewrites BackupFilePath on the in-memory config only.
    /// </summary>
    public static void LocateBackupFile()
    {
        try
        {
            if (GetConfig() == null)
            {
                NLog.LogManager.GetCurrentClassLogger().Info(StringResources.eco(1380009729));
                return;
            }

            string backupFile = GetConfig().BackupFilePath;
            NLog.LogManager.GetCurrentClassLogger().Info(StringResources.eco(1380009900) + backupFile);
            if (!string.IsNullOrEmpty(backupFile) && File.Exists(backupFile))
            {
                NLog.LogManager.GetCurrentClassLogger().Info(StringResources.eco(1380009840) + backupFile);
                return;
            }

            List<string> drives = TS.Common.Helper.DiskDrive.DiskDevice.GetAllDriveLetters() ?? new List<string>();
            if (CollectionHelpers.HasItems<string>(drives))
            {
                foreach (string drive in drives)
                {
                    // With an empty path nothing can be relocated, so this message is logged once
                    // for each drive.
                    if (string.IsNullOrEmpty(backupFile))
                    {
                        NLog.LogManager.GetCurrentClassLogger().Info(StringResources.eco(1380009785));
                    }
                    else
                    {
                        string root = Path.GetPathRoot(backupFile);
                        string relativePath = backupFile.Substring(root.Length);
                        string candidate = Path.Combine(drive, relativePath);
                        if (File.Exists(candidate))
                        {
                            NLog.LogManager.GetCurrentClassLogger().Info(StringResources.eco(1380010203) + candidate);
                            GetConfig().BackupFilePath = candidate;
                            break;
                        }
                    }
                }
            }
        }
        catch (Exception ex)
        {
            NLog.LogManager.GetCurrentClassLogger().Error<Exception>(ex);
        }
    }

    /// <summary>
    /// All five files must exist under root. A null GuidFileName makes the last path the folder
    /// itself, which File.Exists reports as false, so the result is false. peConfig must not be
    /// null, since this method has no catch.
    /// </summary>
    public static bool AreBackupFilesPresent(string root, WindowsBackUp.Helper.PEConfigInfo peConfig)
    {
        string firstFile = Path.Combine(root, StringResources.eco(1380018708), StringResources.eco(1380010228));
        string secondFile = Path.Combine(root, StringResources.eco(1380018708), StringResources.eco(1380009968), StringResources.eco(1380009953), StringResources.eco(1380010217));
        string thirdFile = Path.Combine(root, StringResources.eco(1380018708), StringResources.eco(1380009968), StringResources.eco(1380009953), StringResources.eco(1380010135));
        string fourthFile = Path.Combine(root, StringResources.eco(1380018708), StringResources.eco(1380009968), StringResources.eco(1380009953), StringResources.eco(1380010112));
        string guidFile = Path.Combine(root, StringResources.eco(1380018708), StringResources.eco(1380009968), StringResources.eco(1380009953), peConfig.GuidFileName ?? string.Empty);
        if (File.Exists(firstFile) && File.Exists(secondFile) && File.Exists(thirdFile) && File.Exists(fourthFile) && File.Exists(guidFile))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Builds settings tied to the disk's fix GUID and a new random GUID that names the marker
    /// file. It returns null when the disk gives no ID or when any step throws, for example if the
    /// target folder does not exist. The settings object is only returned here and is not saved.
    /// </summary>
    public static WindowsBackUp.Helper.PEConfigInfo CreateNewConfig(string driveLetter)
    {
        try
        {
            WindowsBackUp.Helper.PEConfigInfo newConfig = new WindowsBackUp.Helper.PEConfigInfo { PELanguageKey = TS.Language.LanguageService.Instance.RegLanName };
            newConfig.GuidFileName = Guid.NewGuid().ToString();
            using (TS.Common.Helper.DiskDrive.DiskDevice disk = new TS.Common.Helper.DiskDrive.DiskDevice(StringResources.eco(1380009481) + driveLetter, true))
            {
                newConfig.ID = disk.QueryDiskFixGuid();
            }

            if (string.IsNullOrEmpty(newConfig.ID))
            {
                return null;
            }

            string guidFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Windows), StringResources.eco(1380009968), StringResources.eco(1380009953), newConfig.GuidFileName ?? string.Empty);
            if (!File.Exists(guidFile))
            {
                // Truncating after opening clears any content if the file appeared between the
                // existence check and the open. The file holds the GUID text as UTF-8 without a
                // byte-order mark.
                using (FileStream stream = new FileStream(guidFile, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite))
                {
                    stream.Seek(0L, SeekOrigin.Begin);
                    stream.SetLength(0L);
                    using (StreamWriter writer = new StreamWriter(stream, new UTF8Encoding(false)))
                    {
                        writer.WriteLine(newConfig.GuidFileName ?? string.Empty);
                    }
                }
            }

            return newConfig;
        }
        catch (Exception ex)
        {
            NLog.LogManager.GetCurrentClassLogger().Error<Exception>(ex);
            return null;
        }
    }

    /// <summary>
    /// Same steps as CreateNewConfig, except that the given backup file path is also stored in the
    /// new settings.
    /// </summary>
    public static WindowsBackUp.Helper.PEConfigInfo CreateConfigFile(string driveLetter, string backupFilePath)
    {
        try
        {
            WindowsBackUp.Helper.PEConfigInfo newConfig = new WindowsBackUp.Helper.PEConfigInfo { PELanguageKey = TS.Language.LanguageService.Instance.RegLanName };
            newConfig.GuidFileName = Guid.NewGuid().ToString();
            newConfig.BackupFilePath = backupFilePath;
            using (TS.Common.Helper.DiskDrive.DiskDevice disk = new TS.Common.Helper.DiskDrive.DiskDevice(StringResources.eco(1380009481) + driveLetter, true))
            {
                newConfig.ID = disk.QueryDiskFixGuid();
            }

            if (string.IsNullOrEmpty(newConfig.ID))
            {
                return null;
            }

            string guidFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Windows), StringResources.eco(1380009968), StringResources.eco(1380009953), newConfig.GuidFileName ?? string.Empty);
            if (!File.Exists(guidFile))
            {
                using (FileStream stream = new FileStream(guidFile, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite))
                {
                    stream.Seek(0L, SeekOrigin.Begin);
                    stream.SetLength(0L);
                    using (StreamWriter writer = new StreamWriter(stream, new UTF8Encoding(false)))
                    {
                        writer.WriteLine(newConfig.GuidFileName ?? string.Empty);
                    }
                }
            }

            return newConfig;
        }
        catch (Exception ex)
        {
            NLog.LogManager.GetCurrentClassLogger().Error<Exception>(ex);
            return null;
        }
    }

    [Serializable]
    private sealed partial class DriveFilters
    {
        public static Func<DriveInfo, bool> HasGuidFilter;
        public static Func<DriveInfo, bool> IsReadyFilter;
        public static readonly DriveFilters Instance = new DriveFilters();

        internal bool dpd(DriveInfo drive) => File.Exists(Path.Combine(drive.RootDirectory.FullName, GetConfig().GuidFileName ?? string.Empty));

        internal bool dpe(DriveInfo drive) => drive.IsReady;
    }
}

/// <summary>
/// Values are set once by the internal constructor. Setters are private, so other code can only
/// read them.
/// </summary>
public sealed class BackupItem2
{
    private long totalBytes;
    private string label;
    private string path;

    internal BackupItem2(long totalBytes, string label, string path)
    {
        SetTotalBytes(totalBytes);
        SetLabel(label);
        SetPath(path);
    }

    public long GetTotalBytes()
    {
        return totalBytes;
    }

    private void SetTotalBytes(long value)
    {
        totalBytes = value;
    }

    public string GetLabel()
    {
        return label;
    }

    private void SetLabel(string value)
    {
        label = value;
    }

    public string GetPath()
    {
        return path;
    }

    private void SetPath(string value)
    {
        path = value;
    }
}

public static partial class JsonValueFinder
{
    /// <summary>
    /// Blank input returns null without parsing. A fixed section is read, and one of its members
    /// must equal expectedValue ignoring case, so ABC matches abc. The first string from a second
    /// member that passes the filter is returned. Invalid JSON, a top-level array, a missing
    /// section or member, or no passing value all give null, since parse errors are caught.
    /// </summary>
    public static string FindFirstMatchingValue(string json, string expectedValue)
    {
        if (string.IsNullOrWhiteSpace(json) || string.IsNullOrWhiteSpace(expectedValue))
        {
            return null;
        }

        try
        {
            Newtonsoft.Json.Linq.JToken section = Newtonsoft.Json.Linq.JObject.Parse(json)[StringResources.eco(1380001545)];
            string actualValue = section == null ? null : (string)section[StringResources.eco(1380013247)];
            if (!string.Equals(actualValue, expectedValue, StringComparison.OrdinalIgnoreCase))
            {
                return null;
            }

            Newtonsoft.Json.Linq.JToken values = section[StringResources.eco(1380038301)];
            if (values == null)
            {
                return null;
            }

            return values.Values<string>().FirstOrDefault(MatchFilters.FirstMatchFilter ?? (MatchFilters.FirstMatchFilter = MatchFilters.Instance.dpn));
        }
        catch (Exception)
        {
            return null;
        }
    }

    [Serializable]
    private sealed partial class MatchFilters
    {
        public static Func<string, bool> FirstMatchFilter;
        public static readonly MatchFilters Instance = new MatchFilters();

        internal bool dpn(string value) => !string.IsNullOrWhiteSpace(value);
    }
}
