/*
 * Builds usage-statistics records for backup and restore events and passes each one to
 * AppLogger2.LogEvent with a numeric usage category and UI event. Most of the older methods fill a
 * dictionary whose keys are resource strings fetched through StringResources.eco. The newer
 * methods join text fields with a shared separator or a format string instead. Disk details come
 * from PipeClient.GetInstance().CloneDisks(), and task history comes from BackupDataAccessHelper through
 * synchronous waits. The shared static state is the page history, the last check result and a
 * lock-guarded progress cache: RecordTaskProgress fills it, RemoveTaskProgress empties it and
 * ResolveTaskProgress reads it when progress and update reports are logged.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using WindowsBackUp.Manager;
using WindowsBackUp.Helper;
using WindowsBackUp.Models;
using WindowsBackUp.Models.BackupBindingData;
using WindowsBackUp.Models.BackupDataBase;
using WindowsBackUp.Models.Enums;
using WindowsBackUp.Models.PipeMsgModels;
using WindowsBackUp.Views;

/// <summary>
/// Holds no state apart from the static fields below. Each public method builds one record and
/// calls AppLogger2.LogEvent once, or returns without logging when a guard fails.
/// </summary>
public static class BackupEventLogger
{
    /// <summary>
    /// Page names in visit order. LogPageNavigation reads the last entry and the one before it, so
    /// callers must append pages as they are shown. No lock guards this public list, unlike the
    /// progress cache.
    /// </summary>
    public static List<string> PageHistory = new List<string>();
    /// <summary>
    /// Paired with LastCheckResult: LogRecentStatus reports the result only while this time is less
    /// than 60 seconds before now. The default value, DateTime.MinValue, keeps that method silent
    /// until a caller sets the time.
    /// </summary>
    public static DateTime LastCheckTime;
    public static bool LastCheckResult;

    /// <summary>
    /// Guards every read and write of taskProgress, so recording, removal and lookup never overlap.
    /// </summary>
    private static readonly object progressLock = new object();
    /// <summary>
    /// Progress snapshots keyed by a positive long. RecordTaskProgress stores under its elapsedMs
    /// argument and ResolveTaskProgress looks up by backupTaskId, so an entry is found only when
    /// both callers use the same number. Entries stay until RemoveTaskProgress drops them.
    /// </summary>
    private static readonly Dictionary<long, TaskProgress> taskProgress = new Dictionary<long, TaskProgress>();

    /// <summary>
    /// Emits one record about the machine: a yes/no value from SystemInfo.IsOnAcPower, then the system
    /// disk's used and total size, its media type and the SystemInfo.CountInstalledPrograms value. If the disk list is
    /// null or no disk is flagged as system disk, nothing is logged, not even the first entry
    /// already built.
    /// </summary>
    public static void LogSystemInfo()
    {
        Dictionary<string, string> extra = new Dictionary<string, string>();
        extra.Add(StringResources.eco(1379992438), SystemInfo.IsOnAcPower() ? StringResources.eco(1380021819) : StringResources.eco(1380021770));

        var disks = PipeClient.GetInstance().CloneDisks();
        DiskInfo disk = disks?.FirstOrDefault(q => q.Is_system_disk);
        if (disk != null)
        {
            // The used figure is the sum of the partitions' Total_size_by_MB, while the total is
            // the disk's Total_size. Both go through UnitFormatter with automatic units, and
            // Partitions must be non-null here.
            string usedSize = UnitFormatter.FormatSize((object)disk.Partitions.Sum(q => q.Total_size_by_MB), 0, SizeUnit.Auto, false);
            string totalSize = UnitFormatter.FormatSize((object)disk.Total_size, 0, SizeUnit.Auto, false);
            // HDD and SSD map to their own strings; any other media type gets the same
            // default-case string that GetBackupTypeName and DescribeTargetDrive return.
            string disk_type = disk.Disk_type == WindowsBackUp.Models.Enums.DiskMediaType.HDD ? StringResources.eco(1380022233) : disk.Disk_type == WindowsBackUp.Models.Enums.DiskMediaType.SSD ? StringResources.eco(1380022227) : StringResources.eco(1380021798);
            // The second entry joins used size, total size and media type into one value with two
            // separator strings. Dictionary.Add throws on a repeated key, so each entry must use a
            // distinct resource key.
            extra.Add(StringResources.eco(1379992417), usedSize + StringResources.eco(1380022215) + totalSize + StringResources.eco(1379993592) + disk_type);
            extra.Add(StringResources.eco(1379994331), string.Format(StringResources.eco(1380007575), SystemInfo.CountInstalledPrograms()));
            AppLogger2.LogEvent((UsageEventType)1, (UiEventType)3, extra);
        }
    }

    /// <summary>
    /// Logs a processing duration in whole seconds, plus the flag from AppConfig.dlk().iej(). The
    /// int cast truncates, so 125.8 seconds is reported as 125.
    /// </summary>
    public static void LogElapsedSeconds(TimeSpan elapsedTime)
    {
        Dictionary<string, string> extra = new Dictionary<string, string>();

        var processingTimeStr = string.Format(StringResources.eco(1380007575), (int)elapsedTime.TotalSeconds);
        // Durations below zero or above 3600 seconds are replaced by one fixed string, so 4000
        // seconds, or a clock that went backwards, never appears as a number. Exactly 3600 is
        // still reported as a number.
        if (elapsedTime.TotalSeconds < 0 || elapsedTime.TotalSeconds > 3600)
        {
            processingTimeStr = StringResources.eco(1380022223);
        }

        extra.Add(StringResources.eco(1379992438), processingTimeStr);
        extra.Add(StringResources.eco(1379992417), AppConfig.dlk().iej() ? StringResources.eco(1380022241) : StringResources.eco(1380022267));
        AppLogger2.LogEvent((UsageEventType)2, (UiEventType)6, extra);
    }

    /// <summary>
    /// Logs the start of a backup: system-disk partition counts, sizes, the task name and the
    /// backup type name. Like LogSystemInfo, it logs nothing when no system disk is found.
    /// </summary>
    public static void LogBackupStarted(string fileName, BackupType backupType)
    {
        Dictionary<string, string> extra = new Dictionary<string, string>();
        var disks = PipeClient.GetInstance().CloneDisks();
        DiskInfo disk = disks?.FirstOrDefault(q => q.Is_system_disk);

        // The first entry counts partitions flagged Is_system_partion and partitions flagged
        // Is_system_disk, in that order. The second entry reuses the summed-partition and
        // total-size pair that LogSystemInfo builds.
        if (disk != null)
        {
            // First value: Backup disk space info
            extra.Add(StringResources.eco(1379992438), string.Format(StringResources.eco(1379994257),
                disk.Partitions.Count(q => q.Is_system_partion),
                disk.Partitions.Count(q => q.Is_system_disk)));

            // Second value: Backup task space info
            extra.Add(StringResources.eco(1379992417), UnitFormatter.FormatSize((object)disk.Partitions.Sum(q => q.Total_size_by_MB), 0, SizeUnit.Auto, false) +
                StringResources.eco(1379993592) + UnitFormatter.FormatSize((object)disk.Total_size, 0, SizeUnit.Auto, false));

            // Third value: Backup task name
            extra.Add(StringResources.eco(1379994331), fileName);

            // Fourth value: Backup type
            extra.Add(StringResources.eco(1379994310), GetBackupTypeName(backupType));

            AppLogger2.LogEvent((UsageEventType)5, (UiEventType)15, extra);
        }
    }

    /// <summary>
    /// Wrapper that fixes the type to BackupType.System, so the fourth entry carries
    /// GetBackupTypeName's System string.
    /// </summary>
    public static void LogSystemBackupStarted(string fileName)
    {
        LogBackupStarted(fileName, BackupType.System);
    }

    /// <summary>
    /// Logs a system backup plan in order: execution mode, whether any partition of the given disk
    /// is flagged system disk, the next task number, whether a schedule is set, the schedule
    /// details and the target disk's media and size. disk and its Partitions must be non-null, and
    /// backupIdentifier is not read. In the second entry, an empty partition list counts as all
    /// partitions not being system disk, because All returns true for an empty list.
    /// </summary>
    public static void LogBackupPlan(bool isAutomatic, DiskInfo disk, string backupIdentifier, string planJson)
    {
        Dictionary<string, string> extra;
        // First value: Execution mode
        extra = new Dictionary<string, string>();
        extra.Add(StringResources.eco(1379992438), isAutomatic ? StringResources.eco(1380022267) : StringResources.eco(1380022241));

        // Second value: Backup type
        extra.Add(StringResources.eco(1379992417), disk.Partitions.All(q => !q.Is_system_disk) ? StringResources.eco(1380022171) : StringResources.eco(1380022248));

        // Third value: Number of previous backup tasks
        var tasks = BackupDataAccessHelper.Instance.GetBackupTasksByTypeAsync(BackupType.System).ConfigureAwait(false).GetAwaiter().GetResult();
        // The query above blocks the calling thread until it finishes and has no catch, so a
        // database failure propagates to the caller. A null result counts as zero tasks, and the
        // reported number is the next one: 3 stored system tasks give 4.
        int findTaskTotal = tasks?.Count() ?? 0;
        extra.Add(StringResources.eco(1379994331), string.Format(StringResources.eco(1380007575), findTaskTotal + 1));
        // A null or empty planJson records the no-schedule string with a fixed detail string.
        // Otherwise the JSON is deserialized, and a null result also produces that fixed detail
        // string.
        if (!String.IsNullOrEmpty(planJson))
        {
            extra.Add(StringResources.eco(1379994310), StringResources.eco(1379999854));
            TaskExecutePlanInfo taskPlanInfo = SerializableHelper.DerializeJson<TaskExecutePlanInfo>(planJson);
            if (taskPlanInfo != null)
            {
                // PlanType 0 and any unknown value share one format carrying only the retention
                // count. PlanType 1 adds an interval in minutes, and PlanType 2 adds
                // BehavePlanCount. In every case the retention count is reported as 0 when
                // IsOpenAutoClean is false.
                switch (taskPlanInfo.PlanType)
                {
                    case 0:
                        {
                            extra.Add(StringResources.eco(1380022145), String.Format(StringResources.eco(1380022156), taskPlanInfo.IsOpenAutoClean ? taskPlanInfo.CleanRetainMaxCount : 0));
                            break;
                        }
                    case 1:
                        {
                            {
                                int intervalInMinutes = 0;
                                // TimedTimeType converts the plan time to minutes: 0 means
                                // minutes, 1 means hours (2 gives 120) and 2 means days (2 gives
                                // 2880). Any other type leaves the interval at 0. If TimedPlanTime
                                // holds a fraction, the int cast truncates the product.
                                switch (taskPlanInfo.TimedTimeType)
                                {
                                    //分钟
                                    case 0:
                                        intervalInMinutes = (int)(taskPlanInfo.TimedPlanTime);
                                        break;
                                    // 小时
                                    case 1:
                                        intervalInMinutes = (int)(taskPlanInfo.TimedPlanTime * 60);
                                        break;
                                    //天
                                    case 2:
                                        intervalInMinutes = (int)(taskPlanInfo.TimedPlanTime * 60 * 24);
                                        break;
                                }
                                extra.Add(StringResources.eco(1380022145), String.Format(StringResources.eco(1380022179), intervalInMinutes, taskPlanInfo.IsOpenAutoClean ? taskPlanInfo.CleanRetainMaxCount : 0));
                            }
                            break;
                        }
                    case 2:
                        {
                            extra.Add(StringResources.eco(1380022145), String.Format(StringResources.eco(1380022096), taskPlanInfo.BehavePlanCount, taskPlanInfo.IsOpenAutoClean ? taskPlanInfo.CleanRetainMaxCount : 0));
                            break;
                        }
                    default:
                        {
                            extra.Add(StringResources.eco(1380022145), String.Format(StringResources.eco(1380022156), taskPlanInfo.IsOpenAutoClean ? taskPlanInfo.CleanRetainMaxCount : 0));
                            break;
                        }
                }
            }
            else
            {
                extra.Add(StringResources.eco(1380022145), StringResources.eco(1380022085));
            }
        }
        else
        {
            extra.Add(StringResources.eco(1379994310), StringResources.eco(1379999764));
            extra.Add(StringResources.eco(1380022145), StringResources.eco(1380022085));
        }


        // Looks up the target disk again by Disk_number in a fresh disk list. When it is not
        // found, the media/size entry is left out. The size here uses SizeUnit.Round instead of
        // Auto.
        var targetDisk = PipeClient.GetInstance().CloneDisks().FirstOrDefault(_ => _.Index == disk.Index);
        if (targetDisk != null)
        {
            switch (targetDisk.Disk_type)
            {
                case DiskMediaType.HDD:
                    extra.Add(StringResources.eco(1380022134), StringResources.eco(1380022113) + UnitFormatter.FormatSize((object)targetDisk.Total_size, 0, SizeUnit.Round, false));
                    break;

                case DiskMediaType.SSD:
                    extra.Add(StringResources.eco(1380022134), StringResources.eco(1380022126) + UnitFormatter.FormatSize((object)targetDisk.Total_size, 0, SizeUnit.Round, false));
                    break;

                default:
                    extra.Add(StringResources.eco(1380022134), StringResources.eco(1380022043) + UnitFormatter.FormatSize((object)targetDisk.Total_size, 0, SizeUnit.Round, false));
                    break;
            }

        }

        AppLogger2.LogEvent((UsageEventType)5, (UiEventType)17, extra);
    }
    /// <summary>
    /// Same record shape as LogBackupPlan, but for disk backups: it counts BackupType.Disk tasks,
    /// logs under a different UI event and adds no target-disk entry. The second entry is true only
    /// when datacollection holds a system disk with at least one system partition. A null
    /// collection, a missing disk or null Partitions all fall back to false through the
    /// null-conditional chain. planJson parsing and the schedule branches behave exactly as in
    /// LogBackupPlan.
    /// </summary>
    public static void LogDiskBackupStatus(bool isAutomatic, ObservableCollection<DiskInfo> datacollection, string planJson)
    {
        Dictionary<string, string> extra;
        // First value: Execution mode
        extra = new Dictionary<string, string>();
        extra.Add(StringResources.eco(1379992438), isAutomatic ? StringResources.eco(1380022267) : StringResources.eco(1380022241));

        // Second value: Backup type
        extra.Add(StringResources.eco(1379992417), datacollection?.FirstOrDefault(q => q.Is_system_disk)?.Partitions?.Any(q => q.Is_system_partion) ?? false ? StringResources.eco(1380022267) : StringResources.eco(1380022241));

        // Third value: Number of previous backup tasks
        var tasks = BackupDataAccessHelper.Instance.GetBackupTasksByTypeAsync(BackupType.Disk).ConfigureAwait(false).GetAwaiter().GetResult();
        // Same blocking query as in LogBackupPlan, with no catch. A null result counts as zero, so
        // the first disk task is reported as 1.
        int findTaskTotal = tasks?.Count() ?? 0;
        extra.Add(StringResources.eco(1379994331), string.Format(StringResources.eco(1380007575), findTaskTotal + 1));
        if (!String.IsNullOrEmpty(planJson))
        {
            extra.Add(StringResources.eco(1379994310), StringResources.eco(1379999854));
            TaskExecutePlanInfo taskPlanInfo = SerializableHelper.DerializeJson<TaskExecutePlanInfo>(planJson);
            if (taskPlanInfo != null)
            {
                switch (taskPlanInfo.PlanType)
                {
                    case 0:
                        {
                            extra.Add(StringResources.eco(1380022145), String.Format(StringResources.eco(1380022156), taskPlanInfo.IsOpenAutoClean ? taskPlanInfo.CleanRetainMaxCount : 0));
                            break;
                        }
                    case 1:
                        {
                            {
                                int intervalInMinutes = 0;
                                switch (taskPlanInfo.TimedTimeType)
                                {
                                    //分钟
                                    case 0:
                                        intervalInMinutes = (int)(taskPlanInfo.TimedPlanTime);
                                        break;
                                    // 小时
                                    case 1:
                                        intervalInMinutes = (int)(taskPlanInfo.TimedPlanTime * 60);
                                        break;
                                    //天
                                    case 2:
                                        intervalInMinutes = (int)(taskPlanInfo.TimedPlanTime * 60 * 24);
                                        break;
                                }
                                extra.Add(StringResources.eco(1380022145), String.Format(StringResources.eco(1380022179), intervalInMinutes, taskPlanInfo.IsOpenAutoClean ? taskPlanInfo.CleanRetainMaxCount : 0));
                            }
                            break;
                        }
                    case 2:
                        {
                            extra.Add(StringResources.eco(1380022145), String.Format(StringResources.eco(1380022096), taskPlanInfo.BehavePlanCount, taskPlanInfo.IsOpenAutoClean ? taskPlanInfo.CleanRetainMaxCount : 0));
                            break;
                        }
                    default:
                        {
                            extra.Add(StringResources.eco(1380022145), String.Format(StringResources.eco(1380022156), taskPlanInfo.IsOpenAutoClean ? taskPlanInfo.CleanRetainMaxCount : 0));
                            break;
                        }
                }
            }
            else
            {
                extra.Add(StringResources.eco(1380022145), StringResources.eco(1380022085));
            }
        }
        else
        {
            extra.Add(StringResources.eco(1379994310), StringResources.eco(1379999764));
            extra.Add(StringResources.eco(1380022145), StringResources.eco(1380022085));
        }

        AppLogger2.LogEvent((UsageEventType)5, (UiEventType)58, extra);
    }
    /// <summary>
    /// Logs a recovery choice for one disk: whether a file name was given, the system-partition
    /// count out of all partitions, and the name (or a fixed string when the name is empty).
    /// currentDevice and its Partitions must be non-null.
    /// </summary>
    public static void LogDiskInfo(string fileName, DiskInfo currentDevice)
    {
        // Create statistics item Object
        Dictionary<string, string> extra = new Dictionary<string, string>();

        // Set the value for each entry

        // First value: Backup recovery execution result
        extra.Add(StringResources.eco(1379992438), !string.IsNullOrEmpty(fileName) ? StringResources.eco(1379999854) : StringResources.eco(1379999764));

        // Second value: Backup recovery space
        extra.Add(StringResources.eco(1379992417), string.Format(StringResources.eco(1380022023), currentDevice.Partitions.Count(q => q.Is_system_partion), currentDevice.Partitions.Count));

        // Third value: Backup recovery plan name
        extra.Add(StringResources.eco(1379994331), string.IsNullOrEmpty(fileName) ? StringResources.eco(1380004812) : fileName);

        // Send statistical message
        AppLogger2.LogEvent((UsageEventType)5, (UiEventType)20, extra);
    }

    /// <summary>
    /// Multi-disk variant of LogDiskInfo. Partitions of every disk are flattened and null partition
    /// entries are skipped, so a null collection reports 0 of 0. It logs under a different UI
    /// event.
    /// </summary>
    public static void LogPartitionsSummary(string fileName, ObservableCollection<DiskInfo> datacollection)
    {
        // 创建统计项对象
        Dictionary<string, string> extra = new Dictionary<string, string>();

        // 设置各种条目的值

        // 第一个值：备份恢复执行结果
        extra.Add(StringResources.eco(1379992438), !string.IsNullOrEmpty(fileName) ? StringResources.eco(1379999854) : StringResources.eco(1379999764));

        // 第二个值：备份恢复空间
        var partitions = datacollection?.SelectMany(q => q.Partitions)?.Where(q => q != null).ToList() ?? new List<PartitionInfo>();
        // Example: two disks with 3 and 2 partitions, one of them flagged system partition, give
        // the counts 1 and 5.
        extra.Add(StringResources.eco(1379992417), string.Format(StringResources.eco(1380022023), partitions.Count(q => q.Is_system_partion), partitions.Count));

        // 第三个值：备份恢复方案名
        extra.Add(StringResources.eco(1379994331), string.IsNullOrEmpty(fileName) ? StringResources.eco(1380004812) : fileName);

        // 发送统计信息
        AppLogger2.LogEvent((UsageEventType)5, (UiEventType)61, extra);
    }

    /// <summary>
    /// Logs a finished task and returns without logging when DiskTaskInfo is null; task and
    /// BackupTaskCompleteInfo must be non-null. The result has three outcomes: None, Stop, and
    /// everything else. isImmediate picks between two usage/UI event pairs.
    /// </summary>
    public static void LogTaskFinished(ErrorCode errorType, BackupTaskModel task, bool isImmediate)
    {
        if (task.BackupTaskCompleteInfo.DiskTaskInfo == null)
            return;

        // 创建统计项对象
        Dictionary<string, string> extra = new Dictionary<string, string>();

        // 设置各种条目的值

        // 第一个值：备份执行结果
        extra.Add(StringResources.eco(1379992438),
            errorType == ErrorCode.None ? StringResources.eco(1379993581) : errorType == ErrorCode.Stop ? StringResources.eco(1380022065) : StringResources.eco(1379993568));

        // 第二个值：显示统计信息
        TimeSpan elapsedTime = task.ElapsedTime;
        // Sizes go through UnitFormatter, while the elapsed time is whole minutes truncated, so
        // 1.9 minutes reads 1. The third entry is the numeric error code even on success, so None
        // is reported as its int value.
        extra.Add(StringResources.eco(1379992417), string.Format(StringResources.eco(1380022078),
            UnitFormatter.FormatSize((object)task.BackupedSize, 0, SizeUnit.Auto, false),
            UnitFormatter.FormatSize((object)task.TotalSize, 0, SizeUnit.Auto, false),
            (int)elapsedTime.TotalMinutes));

        // 第三个值：失败原因
        extra.Add(StringResources.eco(1379994331), string.Format(StringResources.eco(1380007575), (int)errorType));

        // 发送统计信息
        if (isImmediate)
            AppLogger2.LogEvent((UsageEventType)5, (UiEventType)62, extra);
        else
            AppLogger2.LogEvent((UsageEventType)7, (UiEventType)68, extra);
    }
    /// <summary>
    /// Logs how many documents succeeded (0 when the list is null) and the minutes since the
    /// earliest SuccessTime among them.
    /// </summary>
    public static void LogSuccessDocuments(BackupTaskModel success)
    {
        //成功的文件数
        Dictionary<string, string> extra = new Dictionary<string, string>();
        extra.Add(StringResources.eco(1379992438), string.Format(StringResources.eco(1380007575), success.BackupTaskCompleteInfo.SuccessDocuments?.Count ?? 0));
        var time = StringResources.eco(1380001782);
        // The earliest document is found by sorting on SuccessTime. The interval keeps the default
        // string when the list fails the CollectionHelpers.HasItems check, when that time is not
        // positive, or when it lies after DateTime.Now.
        if (success.BackupTaskCompleteInfo.SuccessDocuments != null && CollectionHelpers.HasItems(success.BackupTaskCompleteInfo.SuccessDocuments))
        {
            var model = success.BackupTaskCompleteInfo.SuccessDocuments.OrderBy(q => q.SuccessTime).First();
            if (model.SuccessTime > 0)
            {
                DateTime bakuptime = FileNameValidator.FromUnixSeconds(model.SuccessTime);
                TimeSpan intervaltime = DateTime.Now - bakuptime;
                if (intervaltime.TotalMinutes > 0)
                {
                    // Whole minutes are truncated: 2 hours and 30.8 minutes gives 150.
                    time = string.Format(StringResources.eco(1380007575), (int)intervaltime.TotalMinutes);
                }
            }
        }
        extra.Add(StringResources.eco(1379992417), time);
        AppLogger2.LogEvent((UsageEventType)6, (UiEventType)24, extra);
    }

    /// <summary>
    /// Only disk backups are logged; any other TaskType returns at once. Task, its completion info
    /// and DiskTaskInfo must be non-null, since all three are dereferenced below.
    /// </summary>
    public static void LogDiskTaskCompleted(BackupTaskModel task)
    {
        if (task.BackupTaskCompleteInfo.Task.TaskType != WindowsBackUp.Models.Enums.BackupType.Disk)//非磁盘备份在里面搜集磁盘备份信息属于bug
            return;
        // 创建统计项对象
        Dictionary<string, string> extra = new Dictionary<string, string>();

        // 设置各种条目的值

        // 第一个值：上一次备份间隔时间
        var time = StringResources.eco(1380001782);
        // Same interval rule as LogSuccessDocuments, but based on the task's LastSuccessTime: a
        // non-positive time or a future time keeps the default string.
        if (task.BackupTaskCompleteInfo.Task.LastSuccessTime > 0)
        {
            DateTime bakuptime = FileNameValidator.FromUnixSeconds(task.BackupTaskCompleteInfo.Task.LastSuccessTime);
            TimeSpan ts = DateTime.Now - bakuptime;
            if (ts.TotalMinutes > 0)
            {
                time = string.Format(StringResources.eco(1380007575), (int)ts.TotalMinutes);
            }
        }
        extra.Add(StringResources.eco(1379992438), time);

        // 第二个值：目标硬盘剩余空间占比
        extra.Add(StringResources.eco(1379992417), UnitFormatter.FormatSize((object)task.BackupTaskCompleteInfo.DiskTaskInfo.TotalItemSize, 0, SizeUnit.Auto, false));

        // 第三个值：是否为外置硬盘
        var targetDir = task.BackupTaskCompleteInfo.DiskTaskInfo.TargetDirPath ?? string.Empty;
        var targetDisk = PipeClient.GetInstance().CloneDisks().FirstOrDefault(_ => _.Partitions?.Any(p => !string.IsNullOrEmpty(p.Mount_point) && targetDir.StartsWith(p.Mount_point, StringComparison.OrdinalIgnoreCase)) == true);
        // When the target folder is on no disk in the current disk list, the third entry is omitted,
        // so the record may carry only two entries.
        if (targetDisk != null)
            extra.Add(StringResources.eco(1379994331), (targetDisk.Is_external ? StringResources.eco(1380022488) : StringResources.eco(1380022060)) ?? string.Empty);

        // 发送统计信息
        AppLogger2.LogEvent((UsageEventType)7, (UiEventType)25, extra);
    }

    /// <summary>
    /// Logs a disk backup pipe message: whether the disk format text matches any listed string,
    /// counts over external disks, and either the task name or a fixed string.
    /// </summary>
    public static void LogDiskBackupMessage(BaseLibCommunicationSendInfo<DiskBackUpPipeMsgSendInfo> backupPipe, BackupTaskModel task)
    {
        // 是否是外置硬盘判断（格式可能不满足）
        bool isExternal = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
                        StringResources.eco(1380022696),
                        StringResources.eco(1380022617),
                        StringResources.eco(1380022602),
                        StringResources.eco(1380022648),
                        StringResources.eco(1380022544),
                        StringResources.eco(1380022541),
                        StringResources.eco(1380022995),
                        StringResources.eco(1380022976),
                        StringResources.eco(1380023037),
                        StringResources.eco(1380022321),
                        StringResources.eco(1380022930),
                        StringResources.eco(1380022961),
                        StringResources.eco(1380022956),
                        }.Any(ext => (backupPipe.Data?.Backup_file_path ?? string.Empty).IndexOf(ext, StringComparison.OrdinalIgnoreCase) >= 0);

        // 是否有外置硬盘  
        var disks = PipeClient.GetInstance().CloneDisks().Where(q => q.Is_external);

        // 结果存储容器
        Dictionary<string, string> extra = new Dictionary<string, string>();
        // isExternal is true when the backup file path contains any listed string as a
        // case-insensitive substring, not only as an exact match; the HashSet just holds the
        // candidates. When it is true, the third entry replaces the task name with a fixed string.
        extra.Add(StringResources.eco(1379992438), isExternal ? StringResources.eco(1379999764) : StringResources.eco(1379999854));

        // The counts appear only when at least one disk has Is_external set. They count external
        // disks flagged system disk and external disks flagged system partition.
        if (disks?.Any() == true)
        {
            extra.Add(StringResources.eco(1379992417), string.Format(StringResources.eco(1379994257),
                disks.Where(q => q.Is_system_disk)?.Count(),
                disks.Where(q => q.Partitions?.Any(p => p.Is_system_partion) == true)?.Count()));
        }
        extra.Add(StringResources.eco(1379994331), isExternal ? StringResources.eco(1380004812) : task.BackupTaskCompleteInfo.Task.TaskName);
        AppLogger2.LogEvent((UsageEventType)7, (UiEventType)67, extra);
    }

    /// <summary>
    /// Logs a pass/fail string and the error code for one ErrorCode. Unlike LogTaskFinished, the
    /// enum is passed without an int cast, so a plain format item renders its member name rather
    /// than its number.
    /// </summary>
    public static void LogErrorCode(ErrorCode errorType)
    {
        // 创建统计项对象
        Dictionary<string, string> extra = new Dictionary<string, string>();

        // 设置各种条目的值

        // 第一个值：备份执行结果
        extra.Add(StringResources.eco(1379992438), (errorType == ErrorCode.None ? StringResources.eco(1379993581) : StringResources.eco(1379993568)) ?? string.Empty);

        // 第二个值：失败原因
        extra.Add(StringResources.eco(1379992417), string.Format(StringResources.eco(1380007575), errorType));

        // 发送统计信息
        AppLogger2.LogEvent((UsageEventType)14, (UiEventType)80, extra);
    }
    /// <summary>
    /// Logs the current page and whether the page before it equals the text formatted from
    /// ActionSource.GoToGet. A history with a single entry always takes the not-jumped string.
    /// </summary>
    public static void LogPageNavigation()
    {
        // 创建统计项对象
        Dictionary<string, string> extra = new Dictionary<string, string>();

        // 设置各种条目的值

        // 第一个值：备份操作路径
        extra.Add(StringResources.eco(1379992438), GetPageName(PageHistory.LastOrDefault()));

        // 第二个值：是否需要调转
        var jumpstate = StringResources.eco(1380022907);
        if (PageHistory != null)
        {
            // Example: with history [Home, X, Backup], where X equals that formatted text, the
            // record reports Backup with the jumped string. Only the second-to-last entry is
            // checked, using string ==, which is ordinal and case-sensitive.
            jumpstate = PageHistory.Count > 1 && PageHistory[PageHistory.Count - 2] == string.Format(StringResources.eco(1380007575), ActionSource.GoToGet) ? StringResources.eco(1380022882) : StringResources.eco(1380022907);
        }


        extra.Add(StringResources.eco(1379992417), jumpstate);

        // 发送统计信息
        AppLogger2.LogEvent((UsageEventType)4, (UiEventType)13, extra);
    }

    /// <summary>
    /// Sends uid as the record text only when AppConfig.dlk().iej() returns true; otherwise nothing
    /// happens.
    /// </summary>
    public static void LogDebugMessage(string uid)
    {
        if (AppConfig.dlk().iej())
        {
            AppLogger2.LogEvent((UsageEventType)4, (UiEventType)14, uid);
        }
    }

    /// <summary>
    /// Reports LastCheckResult only if LastCheckTime is less than 60 seconds old. A LastCheckTime
    /// in the future gives a negative difference and also passes.
    /// </summary>
    public static void LogRecentStatus()
    {
        if ((DateTime.Now - LastCheckTime).TotalSeconds < 60d)
        {
            AppLogger2.LogEvent((UsageEventType)2, (UiEventType)8, LastCheckResult ? StringResources.eco(1379999854) : StringResources.eco(1379999764));
        }
    }

    /// <summary>
    /// Logs two size bands and the BIOS type for a disk. Both tests are strictly greater-than, so a
    /// size equal to a threshold falls in the lower band. currentBios goes into the format as the
    /// enum value itself.
    /// </summary>
    public static void LogBiosInfo(DiskInfo disk, BiosType currentBios)
    {
        // 创建统计项对象
        Dictionary<string, string> extra = new Dictionary<string, string>();

        // 设置各种条目的值

        // 第一个值：磁盘大小
        extra.Add(StringResources.eco(1379992438), disk.Total_size > 137438953472 ? StringResources.eco(1380022227) : StringResources.eco(1380022888));

        // 第二个值：磁盘已用空间
        extra.Add(StringResources.eco(1379992417), disk.Total_Used_Size > 16106127360 ? StringResources.eco(1380022787) : StringResources.eco(1380022806));

        // 第三个值：BIOS类型
        extra.Add(StringResources.eco(1379994331), string.Format(StringResources.eco(1380007575), currentBios));

        // 发送统计信息
        AppLogger2.LogEvent((UsageEventType)13, (UiEventType)50, extra);
    }

    /// <summary>
    /// v true gives the success string and a fixed reason string. v false gives the failure string
    /// and the numeric code of errorType.
    /// </summary>
    public static void LogResult(bool v, ErrorCode errorType)
    {
        // 创建统计项对象
        Dictionary<string, string> extra = new Dictionary<string, string>();

        // 设置各种条目的值

        // 第一个值：修复执行结果
        extra.Add(StringResources.eco(1379992438), v ? StringResources.eco(1379993581) : StringResources.eco(1379993568));

        // 第二个值：失败原因
        extra.Add(StringResources.eco(1379992417), v ? StringResources.eco(1380004812) : string.Format(StringResources.eco(1380007575), (int)errorType));

        // 发送统计信息
        AppLogger2.LogEvent((UsageEventType)13, (UiEventType)54, extra);
    }

    /// <summary>
    /// Backup type names used by LogBackupStarted. The System case uses a different resource from
    /// LogBackupTypeName, so the two records do not share that value. Types other than System, Disk
    /// and Files get the default-case string.
    /// </summary>
    private static string GetBackupTypeName(BackupType theType)
    {
        switch (theType)
        {
            case BackupType.System:
                return StringResources.eco(1380004332);
            case BackupType.Disk:
                return StringResources.eco(1380022792);
            case BackupType.Files:
                return StringResources.eco(1380022837);
            default:
                return StringResources.eco(1380021798);
        }
    }

    /// <summary>
    /// Maps the raw page entry for the record. One exact, case-sensitive value is replaced by the
    /// name of ActionSource.Main_Create, null or whitespace becomes a fixed string, and anything
    /// else passes through unchanged.
    /// </summary>
    private static string GetPageName(string activeTask)
    {
        if (
            string.Equals(activeTask, StringResources.eco(1380022818), StringComparison.Ordinal)
            )
        {
            return ActionSource.Main_Create.ToString();
        }

        return string.IsNullOrWhiteSpace(activeTask) ? StringResources.eco(1380004812) : activeTask;
    }

    /// <summary>
    /// Three counts joined by one format, with negatives clamped to 0. LogCounts sends the same
    /// text under other event numbers.
    /// </summary>
    public static void LogThreeCounts(int diskCount, int selectedCount, int totalCount)
    {
        AppLogger2.LogEvent((UsageEventType)5, (UiEventType)81, string.Format(StringResources.eco(1380023249),
            ClampToZero(diskCount),
            ClampToZero(selectedCount),
            ClampToZero(totalCount)));
    }

    /// <summary>
    /// Delegates to LogCategoryCounts under usage 5 and UI 82; LogItemsSummary does the same under
    /// 15 and 89.
    /// </summary>
    public static void LogItemCount(int totalCount, IEnumerable<CopyErrorKind> categories)
    {
        LogCategoryCounts((UsageEventType)5, (UiEventType)82, totalCount, categories);
    }

    /// <summary>
    /// Logs a file task run. The history number is stored file tasks plus one, so it is 1 when the
    /// lookup fails or returns nothing. Encryption wins over compression for the method name, and
    /// the advanced-option flag is true when either is set. The size is rounded up to whole MiB by
    /// FormatMegabytes.
    /// </summary>
    public static void LogTaskRunDetails(bool source, int totalCount, int selectedCount, long totalItemSize, bool encrypted, bool compressed)
    {
        int historyTaskCount = CountFileTasks() + 1;
        bool usesAdvancedOption = encrypted || compressed;
        string encryptionMethodName = encrypted
            ? StringResources.eco(1380023264)
            : compressed
                ? StringResources.eco(1380023291)
                : StringResources.eco(1380004812);

        AppLogger2.LogEvent((UsageEventType)5, (UiEventType)83, string.Format(StringResources.eco(1380023277),
            source ? StringResources.eco(1380022267) : StringResources.eco(1380022241),
            ClampToZero(totalCount),
            ClampToZero(selectedCount),
            FormatMegabytes(totalItemSize),
            historyTaskCount,
            usesAdvancedOption ? StringResources.eco(1379999854) : StringResources.eco(1379999764),
            encryptionMethodName));
    }

    /// <summary>
    /// Records a DialogChoice through DescribeChoice. LogEnabledState maps true to Keep and false
    /// to Cancel, so it never produces the third string.
    /// </summary>
    public static void LogTriState(DialogChoice value)
    {
        AppLogger2.LogEvent((UsageEventType)5, (UiEventType)84, DescribeChoice(value));
    }

    public static void LogEnabledState(bool userChoice)
    {
        LogTriState(userChoice ? DialogChoice.Keep : DialogChoice.Cancel);
    }

    /// <summary>
    /// Picks the pass or fail string by userChoice and logs it under usage 5, UI 19.
    /// </summary>
    public static void LogFlag(bool userChoice)
    {
        AppLogger2.LogEvent((UsageEventType)5, (UiEventType)19, userChoice ? StringResources.eco(1379993581) : StringResources.eco(1379993568));
    }

    /// <summary>
    /// Stores a fresh snapshot for one key, replacing any earlier one; keys of zero or less are
    /// ignored. Negative counts are stored as 0, and a negative byte count as -1, which
    /// FormatMegabytes later prints as its negative-value string. Remaining is never set here, so
    /// it stays 0.
    /// </summary>
    public static void RecordTaskProgress(long elapsedMs, int added, int skipped, long bytesProcessed)
    {
        if (elapsedMs <= 0) return;

        lock (progressLock)
        {
            TaskProgress progress = new TaskProgress();
            progress.SetProcessed(ClampToZero(added));
            progress.SetFailed(ClampToZero(skipped));
            progress.SetSize(bytesProcessed < 0 ? -1L : bytesProcessed);
            // A new object is stored rather than the old one being changed, so a snapshot already
            // returned by ResolveTaskProgress does not change under its reader.
            taskProgress[elapsedMs] = progress;
        }
    }

    /// <summary>
    /// Drops one snapshot. A missing key or a non-positive key does nothing.
    /// </summary>
    public static void RemoveTaskProgress(long elapsedMs)
    {
        if (elapsedMs <= 0) return;

        lock (progressLock)
        {
            taskProgress.Remove(elapsedMs);
        }
    }

    /// <summary>
    /// Logs a progress line for a file task: the identifier combined with a localized duration by
    /// StatusFormatter.CompareStrings, then the processed, failed and size values from
    /// ResolveTaskProgress. bypassPipe selects the Create pair instead of the TaskBackup pair.
    /// </summary>
    public static void LogTaskProgressReport(
        long backupTaskId,
        bool bypassPipe,
        string backupIdentifier,
        long durationMs,
        int addedCount,
        long totalSize,
        string planJson)
    {
        TaskProgress matchedTask = ResolveTaskProgress(backupTaskId, addedCount, totalSize, planJson);
        string duration = string.Format(StringResources.eco(1379994257), Localizer.Translate(StringResources.eco(1380023219)), durationMs);
        // A count of -1 in the resolved snapshot prints as FormatCount's negative-value string
        // instead of a number.
        string message = StatusFormatter.CompareStrings(backupIdentifier, duration) + StringResources.eco(1379993592) +
                         FormatCount(matchedTask.GetProcessed()) + StringResources.eco(1379993592) +
                         FormatCount(matchedTask.GetFailed()) + StringResources.eco(1379993592) +
                         FormatMegabytes(matchedTask.GetSize());

        AppLogger2.LogEvent(
            bypassPipe ? UsageEventType.Create : UsageEventType.TaskBackup,
            bypassPipe ? UiEventType.IntoTaskAndBackupFile : UiEventType.InnerTaskBackupFile,
            message);
    }

    /// <summary>
    /// Logs the end of a file backup as one separated line: result, target remaining and processed
    /// bytes, source total and processed MiB, minutes and failure reason.
    /// </summary>
    public static void LogFileBackupFinished(
        bool bypassPipe,
        long targetTotalBytes,
        long targetProcessedBytes,
        long sourceTotalBytes,
        long sourceProcessedBytes,
        TimeSpan elapsedTime,
        ErrorCode errorCode)
    {
        // Target figures are used only when both are non-negative. Processed is clamped into
        // 0..total, so total 1000 with processed 1500 reports 1000 processed and 0 remaining. Any
        // negative input sends -1 to FormatBytes for both figures.
        bool hasByteSummary = targetTotalBytes >= 0 && targetProcessedBytes >= 0;
        long safeTargetTotalBytes = hasByteSummary ? Math.Max(0L, targetTotalBytes) : 0L;
        long safeTargetProcessedBytes = hasByteSummary
            ? Math.Min(Math.Max(0L, targetProcessedBytes), safeTargetTotalBytes)
            : 0L;
        long safeTargetRemainingBytes = Math.Max(0L, safeTargetTotalBytes - safeTargetProcessedBytes);

        bool isCancelled = errorCode == ErrorCode.Stop;
        string resultState = StatusFormatter.DescribeProgress(
            isCancelled,
            errorCode != ErrorCode.None && !isCancelled,
            safeTargetTotalBytes,
            safeTargetProcessedBytes);
        // The reason is blanked when the described progress equals the success string, even if
        // errorCode was set.
        string failureReason = DescribeFailure(errorCode, resultState == StringResources.eco(1379993581));

        AppLogger2.LogEvent(
            bypassPipe ? UsageEventType.Create : UsageEventType.TaskBackup,
            bypassPipe ? UiEventType.FinishFirstFileBackup : UiEventType.FinishFileBackup,
            resultState + StringResources.eco(1379993592) +
            StatusFormatter.FormatBytes(hasByteSummary ? safeTargetRemainingBytes : -1L) + StringResources.eco(1379993592) +
            StatusFormatter.FormatBytes(hasByteSummary ? safeTargetProcessedBytes : -1L) + StringResources.eco(1379993592) +
            FormatMegabytes(sourceTotalBytes) + StringResources.eco(1379993592) +
            FormatMegabytes(sourceProcessedBytes) + StringResources.eco(1379993592) +
            FormatMinutes(elapsedTime) + StringResources.eco(1379993592) +
            failureReason);
    }


    /// <summary>
    /// Logs the ManageEntryPoint value as its ToString text under usage 15, UI 87.
    /// </summary>
    public static void LogPhase(ManageEntryPoint extra)
    {
        AppLogger2.LogEvent((UsageEventType)15, (UiEventType)87, extra.ToString());
    }

    public static void LogCounts(int diskCount, int selectedCount, int totalCount)
    {
        AppLogger2.LogEvent((UsageEventType)15, (UiEventType)88, string.Format(StringResources.eco(1380023249),
            ClampToZero(diskCount),
            ClampToZero(selectedCount),
            ClampToZero(totalCount)));
    }


    public static void LogItemsSummary(int totalCount, IEnumerable<CopyErrorKind> categories)
    {
        LogCategoryCounts((UsageEventType)15, (UiEventType)89, totalCount, categories);
    }

    /// <summary>
    /// Restore setup record: source picks one of two strings, the decryption choice goes through
    /// DescribeChoice, and the count is clamped to 0. LogStateFlagAndCount maps its bool to Keep or
    /// Cancel.
    /// </summary>
    public static void LogStateAndCount(bool source, DialogChoice decryptionState, int totalCount)
    {
        AppLogger2.LogEvent((UsageEventType)15, (UiEventType)90, string.Format(StringResources.eco(1380022078),
            source ? StringResources.eco(1380019185) : StringResources.eco(1380022837),
            DescribeChoice(decryptionState),
            ClampToZero(totalCount)));
    }

    public static void LogStateFlagAndCount(bool source, bool decryptionState, int totalCount)
    {
        LogStateAndCount(source, decryptionState ? DialogChoice.Keep : DialogChoice.Cancel, totalCount);
    }

    /// <summary>
    /// Restore update record: minutes from FormatMinutesSince on restoreTaskId, the resolved
    /// processed, failed and size values, and whether the drive in existingStrategy is external.
    /// </summary>
    public static void LogTaskUpdate(long restoreTaskId, long backupTaskId, int totalCount, long totalSize, string existingStrategy, string userChoice)
    {
        TaskProgress matchedTask = ResolveTaskProgress(backupTaskId, totalCount, totalSize, userChoice);

        AppLogger2.LogEvent((UsageEventType)7, (UiEventType)91, FormatMinutesSince(restoreTaskId) + StringResources.eco(1379993592) +
            FormatCount(matchedTask.GetProcessed()) + StringResources.eco(1379993592) +
            FormatCount(matchedTask.GetFailed()) + StringResources.eco(1379993592) +
            FormatMegabytes(matchedTask.GetSize()) + StringResources.eco(1379993592) +
            DescribeTargetDrive(existingStrategy));
    }

    public static void LogTriStateValue(DialogChoice value)
    {
        AppLogger2.LogEvent((UsageEventType)7, (UiEventType)92, DescribeChoice(value));
    }

    public static void LogBoolState(bool userChoice)
    {
        LogTriStateValue(userChoice ? DialogChoice.Keep : DialogChoice.Cancel);
    }

    public static void LogYesNo(bool userChoice)
    {
        AppLogger2.LogEvent((UsageEventType)7, (UiEventType)93, userChoice ? StringResources.eco(1379993581) : StringResources.eco(1379993568));
    }

    /// <summary>
    /// Paused maps to PauseTask, Continue to RetryPauseTask, and Stop to one of two delete events
    /// chosen by instantPowerOff. Any other action returns without logging.
    /// </summary>
    public static void LogTaskAction(ControlAction2 operationType, bool instantPowerOff, long restoreTaskId, long backupTaskId, TimeSpan elapsedTime)
    {
        UiEventType compatibilityAction;
        switch (operationType)
        {
            case ControlAction2.Paused:
                compatibilityAction = UiEventType.PauseTask;
                break;
            case ControlAction2.Continue:
                compatibilityAction = UiEventType.RetryPauseTask;
                break;
            case ControlAction2.Stop:
                compatibilityAction = instantPowerOff ? UiEventType.DeletePauseTask : UiEventType.DeleteTask;
                break;
            default:
                return;
        }

        AppLogger2.LogEvent((UsageEventType)8, compatibilityAction,
            FormatMegabytes(restoreTaskId) + StringResources.eco(1379993592) +
            FormatMegabytes(backupTaskId) + StringResources.eco(1379993592) +
            FormatMinutes(elapsedTime));
    }

    /// <summary>
    /// Logs only the backup type name; see GetBackupTypeName for the difference in the System
    /// resource.
    /// </summary>
    public static void LogBackupTypeName(BackupType backupTypeToBackup)
    {
        string backupTypeString;
        switch (backupTypeToBackup)
        {
            case BackupType.System:
                backupTypeString = StringResources.eco(1380023205);
                break;
            case BackupType.Files:
                backupTypeString = StringResources.eco(1380022837);
                break;
            case BackupType.Disk:
                backupTypeString = StringResources.eco(1380022792);
                break;
            default:
                backupTypeString = StringResources.eco(1380021798);
                break;
        }

        string extra = backupTypeString;
        AppLogger2.LogEvent((UsageEventType)9, (UiEventType)37, extra);
    }

    /// <summary>
    /// Logs a status string, the minutes since startTime and a failure reason that is filled only
    /// for failures. startTime is compared with DateTime.UtcNow, so it must be UTC; a local time
    /// would shift the minutes by the zone offset. A future start time is clamped to 0 by
    /// FormatMinutes.
    /// </summary>
    public static void LogCompletion(ReportKind resultType, DateTime startTime, ErrorCode error)
    {
        string statusString;
        switch (resultType)
        {
            case ReportKind.Cancelled:
                statusString = StringResources.eco(1380023212);
                break;
            case ReportKind.Success:
                statusString = StringResources.eco(1379993581);
                break;
            default:
                statusString = StringResources.eco(1379993568);
                break;
        }

        string failureReason = resultType == ReportKind.Success || resultType == ReportKind.Cancelled ? StringResources.eco(1380004812) : DescribeFailure(error, false);
        AppLogger2.LogEvent((UsageEventType)9, (UiEventType)96, statusString + StringResources.eco(1379993592) + FormatMinutes(DateTime.UtcNow - startTime) + StringResources.eco(1379993592) + failureReason);
    }

    /// <summary>
    /// Logs the ArchiveSource value as text.
    /// </summary>
    public static void LogStage(ArchiveSource state)
    {
        AppLogger2.LogEvent((UsageEventType)17, (UiEventType)97, state.ToString());
    }

    /// <summary>
    /// Logs the age in whole days and the size in MiB of a file. A blank path, a missing file, or
    /// any exception while reading the file sends the shorter format that carries only the state.
    /// </summary>
    public static void LogFileCheck(ArchiveSource state, string path)
    {
        try
        {
            if (string.IsNullOrWhiteSpace(path) || !File.Exists(path))
            {
                AppLogger2.LogEvent((UsageEventType)17, (UiEventType)98, string.Format(StringResources.eco(1380023135), state));
                return;
            }

            FileInfo fileInfo = new FileInfo(path);
            int daysOld = 0;
            // Age is measured by UTC calendar date only, so a file written late yesterday is 1 day
            // old. Math.Max with 0 turns a future write date into 0.
            int reportedDaysOld = Math.Max(daysOld, (int)Math.Floor((DateTime.UtcNow.Date - fileInfo.LastWriteTimeUtc.Date).TotalDays));

            AppLogger2.LogEvent((UsageEventType)17, (UiEventType)98, string.Format(StringResources.eco(1380022078),
                state,
                reportedDaysOld,
                FormatMegabytes(fileInfo.Length)));
        }
        catch
        {
            AppLogger2.LogEvent((UsageEventType)17, (UiEventType)98, string.Format(StringResources.eco(1380023135), state));
        }
    }

    /// <summary>
    /// Three clamped counts and the size rounded up to MiB, all in one format.
    /// </summary>
    public static void LogFourValues(int totalCount, int selectedCount, int sourceProviderCount, long totalItemSize)
    {
        AppLogger2.LogEvent((UsageEventType)17, (UiEventType)99, string.Format(StringResources.eco(1380023157), ClampToZero(totalCount), ClampToZero(selectedCount), ClampToZero(sourceProviderCount), FormatMegabytes(totalItemSize)));
    }

    /// <summary>
    /// Same format as LogFourValues: the state, one of two strings chosen by observedTerminal, a
    /// clamped queue count and the residual MiB.
    /// </summary>
    public static void LogStageDetails(ArchiveSource state, bool observedTerminal, int queueCount, long residualBytes)
    {
        AppLogger2.LogEvent((UsageEventType)17, (UiEventType)100, string.Format(StringResources.eco(1380023157), state, observedTerminal ? StringResources.eco(1380023067) : StringResources.eco(1380023151), ClampToZero(queueCount), FormatMegabytes(residualBytes)));
    }

    public static void LogTriStateOnly(DialogChoice value)
    {
        AppLogger2.LogEvent((UsageEventType)17, (UiEventType)101, DescribeChoice(value));
    }

    public static void LogBoolFlag(bool userChoice)
    {
        LogTriStateOnly(userChoice ? DialogChoice.Keep : DialogChoice.Cancel);
    }

    /// <summary>
    /// Like LogStageDetails, but the second field says whether the drive in strategy is external,
    /// through DescribeTargetDrive.
    /// </summary>
    public static void LogStageWithPath(ArchiveSource state, string strategy, int queueCount, long residualBytes)
    {
        AppLogger2.LogEvent((UsageEventType)17, (UiEventType)102, string.Format(StringResources.eco(1380023157), state, DescribeTargetDrive(strategy), ClampToZero(queueCount), FormatMegabytes(residualBytes)));
    }

    /// <summary>
    /// Summarises a finished run from total and remaining bytes. Remaining is clamped into 0..total
    /// and processed is derived from it; for example, total 100 with remaining 140 gives remaining
    /// 100 and processed 0.
    /// </summary>
    public static void LogProgressSummary(CompletionKind state, long totalItemSize, long targetRemainingBytes, long residualDocumentBytes, long frozenDocumentBytes, TimeSpan elapsedTime, int elapsedSeconds)
    {
        long safeTargetTotalBytes = Math.Max(0L, totalItemSize);
        long safeTargetRemainingBytes = Math.Min(Math.Max(0L, targetRemainingBytes), safeTargetTotalBytes);
        long safeTargetProcessedBytes = Math.Max(0L, safeTargetTotalBytes - safeTargetRemainingBytes);
        // A non-cancelled run that stopped partway gets its own string even if state says success;
        // for example, total 100 with remaining 40, where remaining lies strictly between 0 and
        // total. When remaining is 0 or equals total, the state alone picks the fail or success
        // string.
        bool terminalFailure = state != CompletionKind.Cancelled && safeTargetRemainingBytes > 0 && safeTargetRemainingBytes < safeTargetTotalBytes;
        string result = state == CompletionKind.Cancelled ? StringResources.eco(1380022065)
            : terminalFailure ? StringResources.eco(1380023040)
            : state == CompletionKind.Fail ? StringResources.eco(1379993568)
            : StringResources.eco(1379993581);
        // A success gets a fixed interval string. Otherwise 0 seconds prints FormatCount's
        // negative-value string and other values print as invariant integers. Processed and
        // remaining go into the format as raw byte counts, not MiB.
        string interval = result == StringResources.eco(1379993581) ? StringResources.eco(1380004812) : (elapsedSeconds == 0 ? StringResources.eco(1380023089) : elapsedSeconds.ToString(CultureInfo.InvariantCulture));
        AppLogger2.LogEvent((UsageEventType)17, (UiEventType)103, string.Format(StringResources.eco(1380023277),
            result,
            safeTargetProcessedBytes,
            safeTargetRemainingBytes,
            FormatMegabytes(residualDocumentBytes),
            FormatMegabytes(frozenDocumentBytes),
            FormatMinutes(elapsedTime),
            interval));
    }

    /// <summary>
    /// Two-part text: one of two prefixes chosen by beforeUserChoice, then the described choice.
    /// LogBoolPair maps its bool to Keep or Cancel.
    /// </summary>
    public static void LogStateDetail(bool beforeUserChoice, DialogChoice value)
    {
        AppLogger2.LogEvent((UsageEventType)17, (UiEventType)104, (beforeUserChoice ? StringResources.eco(1380023075) : StringResources.eco(1380022065)) + StringResources.eco(1379993592) + DescribeChoice(value));
    }

    public static void LogBoolPair(bool beforeUserChoice, bool value)
    {
        LogStateDetail(beforeUserChoice, value ? DialogChoice.Keep : DialogChoice.Cancel);
    }

    /// <summary>
    /// Logs a fixed text under usage 10, UI 38.
    /// </summary>
    public static void LogSimpleEvent()
    {
        AppLogger2.LogEvent((UsageEventType)10, (UiEventType)38, StringResources.eco(1380023087));
    }

    /// <summary>
    /// On failure, the added, skipped and residual fields become a fixed string and DescribeFailure
    /// supplies the code. On success those fields are filled and the reason is the fixed string.
    /// startTime must be UTC.
    /// </summary>
    public static void LogRecordWithTime(bool succeeded, DateTime startTime, int addedCount, int skippedCount, long residualBytes, ErrorCode errorCode)
    {
        string addedString = succeeded ? FormatCount(addedCount) : StringResources.eco(1380004812);
        string skippedString = succeeded ? FormatCount(skippedCount) : StringResources.eco(1380004812);
        string residualString = succeeded ? FormatMegabytes(residualBytes) : StringResources.eco(1380004812);
        AppLogger2.LogEvent((UsageEventType)10, (UiEventType)105, (succeeded ? StringResources.eco(1379993581) : StringResources.eco(1379993568)) +
            StringResources.eco(1379993592) +
            FormatMinutes(DateTime.UtcNow - startTime) +
            StringResources.eco(1379993592) +
            addedString +
            StringResources.eco(1379993592) +
            skippedString +
            StringResources.eco(1379993592) +
            residualString +
            StringResources.eco(1379993592) +
            DescribeFailure(errorCode, succeeded));
    }

    /// <summary>
    /// Shares UI event 105 with LogRecordWithTime, so that event carries either the full record or
    /// this wrapped elapsed-minutes text.
    /// </summary>
    public static void LogElapsedSince(DateTime startTime)
    {
        AppLogger2.LogEvent((UsageEventType)10, (UiEventType)105, StringResources.eco(1380023490) + FormatMinutes(DateTime.UtcNow - startTime) + StringResources.eco(1380023502));
    }

    public static void LogTriStateEvent(DialogChoice value)
    {
        AppLogger2.LogEvent((UsageEventType)10, (UiEventType)106, DescribeChoice(value));
    }

    public static void LogBoolEvent(bool userChoice)
    {
        LogTriStateEvent(userChoice ? DialogChoice.Keep : DialogChoice.Cancel);
    }

    /// <summary>
    /// Logs the TaskFilter value as its ToString text.
    /// </summary>
    public static void LogSeverity(TaskFilter strategy)
    {
        AppLogger2.LogEvent((UsageEventType)18, (UiEventType)107, strategy.ToString());
    }

    /// <summary>
    /// Same status mapping as LogCompletion, plus a clamped entry count. The reason is filled only
    /// when the status string is neither the success string nor the cancelled string.
    /// </summary>
    public static void LogResultWithTime(ReportKind resultType, int targetEntryCount, DateTime startTime, ErrorCode error)
    {
        string statusString;
        switch (resultType)
        {
            case ReportKind.Cancelled:
                statusString = StringResources.eco(1380023212);
                break;
            case ReportKind.Success:
                statusString = StringResources.eco(1379993581);
                break;
            default:
                statusString = StringResources.eco(1379993568);
                break;
        }

        string failureReason = statusString == StringResources.eco(1379993581) || statusString == StringResources.eco(1380023212) ? StringResources.eco(1380004812) : DescribeFailure(error, false);
        AppLogger2.LogEvent((UsageEventType)18, (UiEventType)108, string.Format(StringResources.eco(1380023157),
            statusString,
            ClampToZero(targetEntryCount),
            FormatMinutes(DateTime.UtcNow - startTime),
            failureReason));
    }

    /// <summary>
    /// Builds text from the clamped total followed by each distinct category name and its number of
    /// occurrences. For example, total 5 with [A, B, A] yields 5 followed by _A_2 and _B_1. A null
    /// or empty sequence yields the total plus a fixed suffix.
    /// </summary>
    private static void LogCategoryCounts(UsageEventType extra, UiEventType extra2, int totalCount, IEnumerable<CopyErrorKind> categories)
    {
        // The input is materialised once, so Distinct and the per-category Count do not enumerate
        // the caller's sequence again.
        List<CopyErrorKind> categoryList = (categories ?? Enumerable.Empty<CopyErrorKind>()).ToList();
        StringBuilder stringBuilder = new StringBuilder(ClampToZero(totalCount).ToString(CultureInfo.InvariantCulture));
        if (categoryList.Count == 0)
        {
            stringBuilder.Append(StringResources.eco(1380023440));
        }
        else
        {
            foreach (CopyErrorKind distinctCategory in (categoryList).Distinct())
            {
                var category = distinctCategory;

                stringBuilder.Append('_').Append(category).Append('_').Append(categoryList.Count(new Func<CopyErrorKind, bool>(q => q == category)));
            }
        }
        AppLogger2.LogEvent(extra, extra2, stringBuilder.ToString());
    }

    /// <summary>
    /// Combines three sources into one snapshot: stored file task info, page JSON and the cached
    /// snapshot. In the result, -1 in a count or size means the value could not be determined.
    /// </summary>
    private static TaskProgress ResolveTaskProgress(long backupTaskId, int processedCount, long totalSize, string fallbackChoice)
    {
        // For a positive id, the stored task replaces the JSON, count and size passed in, and a
        // negative stored size becomes -1. Any failure of the lookup is swallowed, and the
        // parameters are then used as given.
        if (backupTaskId > 0L)
        {
            try
            {
                var task = BackupDataAccessHelper.Instance.GetFileTaskInfoAsync(backupTaskId).ConfigureAwait(false).GetAwaiter().GetResult();
                if (task != null)
                {
                    fallbackChoice = task.BackupMsgSendInfo;
                    processedCount = task.TotalSelectCount;
                    totalSize = task.TotalItemSize < 0 ? -1L : (long)task.TotalItemSize;
                }
            }
            catch
            {
            }
        }

        // The JSON is parsed into entries, and StatusFormatter reduces them to a state whose flag
        // says whether its counts are usable.
        IReadOnlyList<FileEntry> entries = PageJson.ParsePages(fallbackChoice);
        bool isPageArray = PageJson.IsPageArray(fallbackChoice);
        TaskState parsedState = StatusFormatter.SummarizeDisksWithFallback(entries, isPageArray);

        lock (progressLock)
        {
            TaskProgress cache;
            // With a cached snapshot, its counts form a second state, marked usable only when both
            // counts are non-negative, and ChooseResult picks between the two states. A usable
            // choice yields a new merged snapshot: size comes from the lookup unless negative,
            // then from the cache, and remaining comes from the parsed entry count or the cache.
            if (taskProgress.TryGetValue(backupTaskId, out cache))
            {
                TaskState cachedState = new TaskState();
                cachedState.SetFlag(cache.GetProcessed() >= 0 && cache.GetFailed() >= 0);
                cachedState.SetCount(cache.GetProcessed());
                cachedState.SetIndex(cache.GetFailed());
                TaskState chosenState = StatusFormatter.ChooseResult(parsedState, cachedState);

                if (chosenState.GetFlag())
                {
                    TaskProgress merged = new TaskProgress();
                    merged.SetProcessed(chosenState.GetCount());
                    merged.SetFailed(chosenState.GetIndex());
                    merged.SetSize(totalSize < 0 ? cache.GetSize() : totalSize);
                    merged.SetRemaining(parsedState.GetFlag() ? entries.Count : cache.GetRemaining());
                    return merged;
                }

                // When the chosen state is not usable, the cached object itself is returned.
                // RecordTaskProgress replaces entries rather than changing them, so this object
                // stays as it is.
                return cache;
            }

        }

        // Without a cache hit, parsed counts are used when the flag is set, and -1 otherwise.
        // Remaining becomes the entry count or the clamped processedCount.
        TaskProgress result = new TaskProgress();
        result.SetProcessed(parsedState.GetFlag() ? parsedState.GetCount() : -1);
        result.SetFailed(parsedState.GetFlag() ? parsedState.GetIndex() : -1);
        result.SetSize(totalSize < 0 ? -1L : totalSize);
        result.SetRemaining(parsedState.GetFlag() ? entries.Count : ClampToZero(processedCount));
        return result;
    }

    /// <summary>
    /// Number of stored file-backup tasks. It returns 0 when the query returns null or throws, so
    /// the callers' +1 gives 1.
    /// </summary>
    private static int CountFileTasks()
    {
        try
        {
            var tasks = BackupDataAccessHelper.Instance.GetBackupTasksByTypeAsync(BackupType.Files).ConfigureAwait(false).GetAwaiter().GetResult();
            return tasks?.Count() ?? 0;
        }
        catch
        {
            return 0;
        }
    }

    /// <summary>
    /// Reports whether the drive holding targetPath is external. The path root, such as D:\ from
    /// D:\Backups\x, is compared case-insensitively with each partition's Mount_point after
    /// trailing backslashes are trimmed. A relative, empty or invalid path, an unmatched drive or
    /// any exception yields the default-case string.
    /// </summary>
    private static string DescribeTargetDrive(string targetPath)
    {
        try
        {
            var rootPath = System.IO.Path.GetPathRoot(targetPath ?? string.Empty);
            if (string.IsNullOrWhiteSpace(rootPath))
                return StringResources.eco(1380021798);

            DiskInfo disk = PipeClient.GetInstance().CloneDisks()?.FirstOrDefault(q =>
                q.Partitions?.Any(p => string.Equals((p.Mount_point ?? string.Empty).TrimEnd('\\'), rootPath.TrimEnd('\\'), StringComparison.OrdinalIgnoreCase)) == true);
            if (disk == null)
                return StringResources.eco(1380021798);

            return disk.Is_external ? StringResources.eco(1380022488) : StringResources.eco(1380022060);
        }
        catch
        {
            return StringResources.eco(1380021798);
        }
    }

    /// <summary>
    /// Whole minutes between now and the time FileNameValidator.FromUnixSeconds returns for the value, floored;
    /// 90.7 minutes gives 90. Non-positive input, an exception during conversion, or a non-positive
    /// interval returns the default string.
    /// </summary>
    private static string FormatMinutesSince(long backupTaskId)
    {
        if (backupTaskId <= 0)
            return StringResources.eco(1380001782);

        try
        {
            var interval = DateTime.Now - FileNameValidator.FromUnixSeconds(backupTaskId);
            if (interval.TotalMinutes <= 0)
                return StringResources.eco(1380001782);
            return Math.Floor(interval.TotalMinutes).ToString(CultureInfo.InvariantCulture);
        }
        catch
        {
            return StringResources.eco(1380001782);
        }
    }

    /// <summary>
    /// Clamps negatives to zero: -3 becomes 0, and 7 stays 7.
    /// </summary>
    private static int ClampToZero(int processedCount)
    {
        return Math.Max(0, processedCount);
    }

    /// <summary>
    /// Negative counts, including -1, print as one fixed string; others print as invariant-culture
    /// integers.
    /// </summary>
    private static string FormatCount(int count)
    {
        return count < 0 ? StringResources.eco(1380023089) : count.ToString(CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Rounds up to whole MiB (1048576 bytes): 1,572,864 bytes is 1.5 and prints 2, one byte prints
    /// 1 and zero prints 0. Negative values print a fixed string.
    /// </summary>
    private static string FormatMegabytes(long totalSize)
    {
        return totalSize < 0L ? StringResources.eco(1380023089) : Math.Ceiling(totalSize / 1048576.0).ToString(CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Minutes to one decimal, with halves rounded away from zero: 100 seconds is 1.666… and rounds
    /// to 1.7 before formatting. Negative spans print as 0.
    /// </summary>
    private static string FormatMinutes(TimeSpan elapsedTime)
    {
        return Math.Round(Math.Max(0.0, elapsedTime.TotalMinutes), 1, MidpointRounding.AwayFromZero)
            .ToString(StringResources.eco(1380023426), CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Keep and Cancel have their own strings; every other DialogChoice value gets a third string.
    /// </summary>
    private static string DescribeChoice(DialogChoice value)
    {
        switch (value)
        {
            case DialogChoice.Keep:
                return StringResources.eco(1380023432);
            case DialogChoice.Cancel:
                return StringResources.eco(1380023212);
            default:
                return StringResources.eco(1379993543);
        }
    }

    /// <summary>
    /// Returns the fixed string on success. None and Failed_Unkonow share one string, and any other
    /// code prints as its number, so a code with value 12 prints 12.
    /// </summary>
    private static string DescribeFailure(ErrorCode errorType, bool succeeded)
    {
        if (succeeded)
        {
            return StringResources.eco(1380004812);
        }
        switch (errorType)
        {
            case ErrorCode.None:
            case ErrorCode.Failed_Unkonow:
                return StringResources.eco(1380023089);
            default:
                return ((int)errorType).ToString(CultureInfo.InvariantCulture);
        }
    }

    /// <summary>
    /// Mutable holder for one snapshot. Fields start at 0, and callers use -1 in a count or size to
    /// mark a value that could not be determined.
    /// </summary>
    private sealed class TaskProgress
    {
        private int processed;
        private int failed;
        private int remaining;
        private long size;
        public int GetProcessed() => processed;
        public void SetProcessed(int value) => processed = value;
        public int GetFailed() => failed;
        public void SetFailed(int value) => failed = value;
        public int GetRemaining() => remaining;
        public void SetRemaining(int value) => remaining = value;
        public long GetSize() => size;
        public void SetSize(long value) => size = value;
    }
}
