using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using WindowsBackUp.Helper;
using WindowsBackUp.Manager;
using WindowsBackUp.Models;
using WindowsBackUp.Models.BackupBindingData;
using WindowsBackUp.Models.BackupDataBase;
using WindowsBackUp.Models.Enums;
using WindowsBackUp.Models.PipeMsgModels;
using WindowsBackUp.Views;

/// <summary>
/// Each report builds a fresh string map keyed by short labels that are reused across events. Each
/// key may be added once per report.
/// </summary>
public static class BackupReports
{
    public static DateTime LastReportTime;
    public static bool RecentlyReported;
    public static List<string> NavigationHistory = new List<string>();

    public static void ReportPrimaryDisk()
    {
        var messageData = new Dictionary<string, string>();
        messageData.Add("b53a06", SystemInfo.IsOnAcPower() ? "1" : "0");
        // Only the first HDD is used. If there is none, nothing is sent, not even the power-state
        // value.
        var diskInfo = PipeClient.GetInstance().CloneDisks()?.FirstOrDefault(x => x.Disk_type == DiskMediaType.HDD);
        if (diskInfo != null)
        {
            var utilization = SizeFormatter.FormatAdaptive(diskInfo.Partitions.Sum(x => x.Utilization), 0, FormatFlags.Compact, false);
            var size = SizeFormatter.FormatAdaptive(diskInfo.Total_size, 0, FormatFlags.Compact, false);
            var diskType = diskInfo.Disk_type == DiskMediaType.HDD ? "HDD" : diskInfo.Disk_type == DiskMediaType.SSD ? "SSD" : string.Empty;
            messageData.Add("fevp8v", $"{utilization}/{size}-{diskType}");
            messageData.Add("p0oi00", string.Format("{0}", SystemInfo.CountInstalledPrograms()));
            AppInfo.SendMultiLabelReport(TrackingEvent.P1, PageEvent.D3, messageData);
        }
    }

    public static void ReportDuration(TimeSpan duration)
    {
        var messageData = new Dictionary<string, string>();
        var seconds = string.Format("{0}", (int)duration.TotalSeconds);
        // The accepted range is 0 to 3600 seconds inclusive. The value is truncated, so 12.9 s
        // becomes "12".
        if (duration.TotalSeconds < 0 || duration.TotalSeconds > 3600)
        {
            seconds = "OutOfRange";
        }
        messageData.Add("b53a06", seconds);
        messageData.Add("fevp8v", AppConfig.GetInstance().gui() ? "Fail" : "Success");
        AppInfo.SendMultiLabelReport(TrackingEvent.P2, PageEvent.D6, messageData);
    }

    public static void ReportDiskUsage(string pageName)
    {
        var messageData = new Dictionary<string, string>();
        // This reports the first non-external disk. If there is no such disk, nothing is sent.
        var diskInfo = PipeClient.GetInstance().CloneDisks()?.FirstOrDefault(x => x.Is_external == false);
        if (diskInfo != null)
        {
            // The value is "recovery/other" partition counts.
            messageData.Add("b53a06", string.Format("{0}/{1}", diskInfo.Partitions.Count(x => x.MaybeRecoveryPartition), diskInfo.Partitions.Count(x => !x.MaybeRecoveryPartition)));
            // The value is the summed partition sizes followed by the total disk size, so
            // unallocated space shows as the gap between them.
            messageData.Add("fevp8v", SizeFormatter.FormatAdaptive(diskInfo.Partitions.Sum(x => x.Size), 0, FormatFlags.Compact, false) + "-" + SizeFormatter.FormatAdaptive(diskInfo.Total_size, 0, FormatFlags.Compact, false));
            messageData.Add("p0oi00", pageName);
            AppInfo.SendMultiLabelReport(TrackingEvent.P5, PageEvent.D15, messageData);
        }
    }

    public static void ReportTaskPlan(bool isSuccess, DiskInfo diskInfo, string planJson, string targetText)
    {
        var messageData = new Dictionary<string, string>();
        messageData.Add("b53a06", isSuccess ? "Success" : "Fail");
        messageData.Add("fevp8v", diskInfo.Partitions.All(x => !x.MaybeRecoveryPartition) ? "Yes" : "No");

        // This blocks until the query finishes. ConfigureAwait(false) keeps the continuation off
        // the WPF dispatcher, so the wait cannot deadlock when called from the UI thread.
        var backupTasks = BackupDataAccessHelper.Instance.GetBackupTasksByTypeAsync(BackupType.System).ConfigureAwait(false).GetAwaiter().GetResult();
        // The reported number is the existing task count plus one. A null result counts as zero,
        // so the value is never below 1.
        messageData.Add("p0oi00", string.Format("{0}", (backupTasks?.Count() ?? 0) + 1));

        AddPlanInfo(messageData, planJson);

        // The target is matched by exact disk name. If no disk matches, "b64dd1" is left out.
        DiskInfo targetDisk = PipeClient.GetInstance().CloneDisks().FirstOrDefault(x => x.Name == targetText);
        if (targetDisk != null)
        {
            switch (targetDisk.Disk_type)
            {
                case DiskMediaType.HDD:
                    messageData.Add("b64dd1", $"HDD-{SizeFormatter.FormatAdaptive(targetDisk.Total_size, 0, FormatFlags.Spaced, false)}");
                    break;
                case DiskMediaType.SSD:
                    messageData.Add("b64dd1", $"SSD-{SizeFormatter.FormatAdaptive(targetDisk.Total_size, 0, FormatFlags.Spaced, false)}");
                    break;
                // Any media type other than HDD or SSD keeps the existing non-English prefix.
                default:
                    messageData.Add("b64dd1", $"未知-{SizeFormatter.FormatAdaptive(targetDisk.Total_size, 0, FormatFlags.Spaced, false)}");
                    break;
            }
        }
        AppInfo.SendMultiLabelReport(TrackingEvent.P5, PageEvent.D17, messageData);
    }

    public static void ReportDiskTaskPlan(bool isSuccess, ObservableCollection<DiskInfo> fromDiskInfo, string planJson)
    {
        var messageData = new Dictionary<string, string>();
        messageData.Add("b53a06", isSuccess ? "Success" : "Fail");
        // Comparing with true turns a null collection, a missing internal disk or null partitions
        // into false, which is reported as "Fail".
        var hasRecoveryPartition = fromDiskInfo?.FirstOrDefault(x => x.Is_external == false)?.Partitions?.Any(x => x.MaybeRecoveryPartition) == true;
        messageData.Add("fevp8v", hasRecoveryPartition ? "Success" : "Fail");

        var backupTasks = BackupDataAccessHelper.Instance.GetBackupTasksByTypeAsync(BackupType.Disk).ConfigureAwait(false).GetAwaiter().GetResult();
        messageData.Add("p0oi00", string.Format("{0}", (backupTasks?.Count() ?? 0) + 1));

        AddPlanInfo(messageData, planJson);

        AppInfo.SendMultiLabelReport(TrackingEvent.P5, PageEvent.D58, messageData);
    }

    /// <summary>
    /// Every path adds "sxya2f" and "eo1pox" exactly once. Dictionary.Add throws on a repeated key,
    /// so callers must not have added either key already.
    /// </summary>
    private static void AddPlanInfo(Dictionary<string, string> messageData, string planJson)
    {
        if (string.IsNullOrEmpty(planJson))
        {
            messageData.Add("sxya2f", "No");
            messageData.Add("eo1pox", "Failed");
            return;
        }

        messageData.Add("sxya2f", "Yes");
        var lastBackupTask = SerializableHelper.DerializeJson<TaskExecutePlanInfo>(planJson);
        if (lastBackupTask == null)
        {
            messageData.Add("eo1pox", "Failed");
            return;
        }

        switch (lastBackupTask.PlanType)
        {
            case 0:
                messageData.Add("eo1pox",
                    string.Format("Retain{0}", lastBackupTask.IsOpenAutoClean ? lastBackupTask.CleanRetainMaxCount : 0));
                break;
            case 1:
                var timedPlanTimeInMinute = 0;
                // TimedPlanTime is converted to minutes and truncated. For example, 1.5 hours
                // gives 90 and 2 days gives 2880. An unrecognised TimedTimeType leaves 0, so the
                // label reads "Every0m".
                switch (lastBackupTask.TimedTimeType)
                {
                    //分钟
                    case 0:
                        timedPlanTimeInMinute = (int)lastBackupTask.TimedPlanTime;
                        break;
                    //小时
                    case 1:
                        timedPlanTimeInMinute = (int)(lastBackupTask.TimedPlanTime * 60);
                        break;
                    //天
                    case 2:
                        timedPlanTimeInMinute = (int)(lastBackupTask.TimedPlanTime * 60 * 24);
                        break;
                }

                messageData.Add("eo1pox",
                    string.Format("Every{0}m-Retain{1}",
                    timedPlanTimeInMinute,
                    lastBackupTask.IsOpenAutoClean ? lastBackupTask.CleanRetainMaxCount : 0));
                break;
            case 2:
                messageData.Add("eo1pox",
                    string.Format("After{0}-Retain{1}",
                    lastBackupTask.BehavePlanCount,
                    lastBackupTask.IsOpenAutoClean ? lastBackupTask.CleanRetainMaxCount : 0));
                break;
            default:
                messageData.Add("eo1pox",
                    string.Format("Retain{0}", lastBackupTask.IsOpenAutoClean ? lastBackupTask.CleanRetainMaxCount : 0));
                break;
        }
    }

    public static void ReportDiskPartitionCount(string address, DiskInfo diskInfo)
    {
        var messageData = new Dictionary<string, string>();
        // A null or empty address gives "No" and an empty string.
        messageData.Add("b53a06", !string.IsNullOrEmpty(address) ? "Yes" : "No");
        // The value is recovery partitions over all partitions on this one disk.
        messageData.Add("fevp8v", string.Format("{0}/{1}", diskInfo.Partitions.Count(x => x.MaybeRecoveryPartition), diskInfo.Partitions.Count));
        messageData.Add("p0oi00", string.IsNullOrEmpty(address) ? string.Empty : address);
        AppInfo.SendMultiLabelReport(TrackingEvent.P5, PageEvent.D20, messageData);
    }

    public static void ReportPartitionTotals(string address, ObservableCollection<DiskInfo> fromDiskInfo)
    {
        var messageData = new Dictionary<string, string>();
        messageData.Add("b53a06", !string.IsNullOrEmpty(address) ? "Yes" : "No");
        // Partitions from all disks are flattened and null entries are dropped. A null collection
        // reports "0/0".
        var partitions = fromDiskInfo?.SelectMany(x => x.Partitions)?.Where(x => x != null).ToList() ?? new List<PartitionInfo>();
        messageData.Add("fevp8v", string.Format("{0}/{1}", partitions.Count(x => x.MaybeRecoveryPartition), partitions.Count));
        messageData.Add("p0oi00", string.IsNullOrEmpty(address) ? string.Empty : address);
        AppInfo.SendMultiLabelReport(TrackingEvent.P5, PageEvent.D61, messageData);
    }

    public static void ReportBackupCompletion(ErrorCode errorCode, BackupTaskModel backupTask, bool isAutoShutDown)
    {
        // Without DiskTaskInfo nothing is sent.
        if (backupTask.BackupTaskCompleteInfo.DiskTaskInfo != null)
        {
            var messageData = new Dictionary<string, string>();
            messageData.Add("b53a06", errorCode == ErrorCode.Success ? "Success" : (errorCode == ErrorCode.Stop ? "SelfStopTask" : "Fail"));
            // Minutes are truncated, so 14 min 59 s reports "14min".
            messageData.Add("fevp8v", string.Format("{0}/{1} {2}min", SizeFormatter.FormatAdaptive(backupTask.BackupedSize, 0, FormatFlags.Compact, false), SizeFormatter.FormatAdaptive(backupTask.TotalSize, 0, FormatFlags.Compact, false), (int)backupTask.ElapsedTime.TotalMinutes));
            messageData.Add("p0oi00", string.Format("{0}", (int)errorCode));

            // The same data goes to a different event pair depending on whether auto shutdown was
            // requested.
            if (isAutoShutDown)
            {
                AppInfo.SendMultiLabelReport(TrackingEvent.P5, PageEvent.D62, messageData);
            }
            else
            {
                AppInfo.SendMultiLabelReport(TrackingEvent.P7, PageEvent.D68, messageData);
            }
        }
    }

    public static void ReportSuccessAge(BackupTaskModel backupTask)
    {
        var messageData = new Dictionary<string, string>();
        messageData.Add("b53a06", string.Format("{0}", backupTask.BackupTaskCompleteInfo.SuccessDocuments?.Count ?? 0));

        string rsult = "None";
        if (backupTask.BackupTaskCompleteInfo.SuccessDocuments != null && CollectionHelpers.HasItems(backupTask.BackupTaskCompleteInfo.SuccessDocuments))
        {
            // The oldest success entry is used, because OrderBy is ascending and First takes the
            // earliest SuccessTime.
            var successSpanTime = backupTask.BackupTaskCompleteInfo.SuccessDocuments.OrderBy(x => x.SuccessTime).First();
            // SuccessTime is in Unix seconds. A value of 0 or less means none was recorded.
            if (successSpanTime.SuccessTime > 0)
            {
                var startTime = FileNameValidator.FromUnixSeconds(successSpanTime.SuccessTime);
                var successElapsedTime = DateTime.Now - startTime;
                // A success time in the future keeps "None". Anything under one minute old is
                // reported as "0", because the cast truncates.
                if (successElapsedTime.TotalMinutes > 0)
                {
                    rsult = string.Format("{0}", (int)successElapsedTime.TotalMinutes);
                }
            }
        }
        messageData.Add("fevp8v", rsult);

        AppInfo.SendMultiLabelReport(TrackingEvent.P6, PageEvent.D24, messageData);
    }

    public static void ReportDiskBackupStatus(BackupTaskModel backupTask)
    {
        // Only disk backups are reported. Every other task type returns without sending anything.
        if (backupTask.BackupTaskCompleteInfo.Task.TaskType != BackupType.Disk)
        {
            return;
        }

        var messageData = new Dictionary<string, string>();
        var elapsed = "None";
        if (backupTask.BackupTaskCompleteInfo.Task.LastSuccessTime > 0)
        {
            var lastSuccessTime = FileNameValidator.FromUnixSeconds(backupTask.BackupTaskCompleteInfo.Task.LastSuccessTime);
            var elapsedTime = DateTime.Now - lastSuccessTime;
            if (elapsedTime.TotalMinutes > 0)
            {
                elapsed = string.Format("{0}", (int)elapsedTime.TotalMinutes);
            }
        }
        messageData.Add("b53a06", elapsed);
        messageData.Add("fevp8v", SizeFormatter.FormatAdaptive(backupTask.BackupTaskCompleteInfo.DiskTaskInfo.TotalItemSize, 0, FormatFlags.Compact, false));

        // The target's physical disk is the one holding the target folder. If no disk
        // matches, "p0oi00" is left out.
        var diskInfo = FindTargetDisk(backupTask);
        if (diskInfo != null)
        {
            messageData.Add("p0oi00", diskInfo.Is_external ? "External" : "Internal");
        }

        AppInfo.SendMultiLabelReport(TrackingEvent.P7, PageEvent.D25, messageData);
    }

    public static void ReportDiskBackupResult(BaseLibCommunicationSendInfo<DiskBackUpPipeMsgSendInfo> sendInfo, BackupTaskModel backupTask)
    {
        // Any code in this list marks the backup as not successful. Any other code, including a
        // null one, is reported as success.
        var isFailed = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "EC_USER_STOP",
            "EC_DEVICE_UNPLUGIN",
            "EC_APP_DIED",
            "EC_LOCK_ERROR",
            "EC_IMAGE_CANCEL",
            "EC_TIMEOUT",
            "EC_IM_DEV_UNSUPPORT_FS",
            "EC_IMG_BUILDER_ERROR",
            "EC_ERROR_DISC_MODE",
            "EC_SERVER_ERROR",
            "EC_EXE_NOT_EXIST",
            "EC_PLUGIN_BALCK",
            "EC_OTHER"
        }.Any(x => x == backupTask.FailedResult.ToString());

        var messageData = new Dictionary<string, string>();
        messageData.Add("b53a06", isFailed ? "No" : "Yes");

        // The source disks are every scanned disk other than the backup target. The label is
        // "internal/external" counts of those disks.
        var targetDisk = FindTargetDisk(backupTask);
        var sourceDisks = PipeClient.GetInstance().CloneDisks().Where(x => targetDisk == null || x.Device_id != targetDisk.Device_id);
        if (sourceDisks != null && sourceDisks.Any())
        {
            messageData.Add("fevp8v", string.Format("{0}/{1}", sourceDisks.Count(x => !x.Is_external), sourceDisks.Count(x => x.Is_external)));
        }

        // The task name is sent only for a successful backup. Failures send an empty string.
        messageData.Add("p0oi00", isFailed ? string.Empty : backupTask.BackupTaskCompleteInfo.Task.TaskName);
        AppInfo.SendMultiLabelReport(TrackingEvent.P7, PageEvent.D67, messageData);
    }

    private static DiskInfo FindTargetDisk(BackupTaskModel backupTask)
    {
        var targetDir = backupTask.BackupTaskCompleteInfo?.DiskTaskInfo?.TargetDirPath ?? string.Empty;
        return PipeClient.GetInstance().CloneDisks().FirstOrDefault(x => x.Partitions?.Any(p => !string.IsNullOrEmpty(p.Mount_point) && targetDir.StartsWith(p.Mount_point, StringComparison.OrdinalIgnoreCase)) == true);
    }

    public static void ReportErrorCode(ErrorCode errorCode)
    {
        var messageData = new Dictionary<string, string>();
        messageData.Add("b53a06", errorCode == ErrorCode.Success ? "Success" : "Fail");
        // This sends the enum name. ReportBackupCompletion and ReportResultCode send the numeric
        // value instead.
        messageData.Add("fevp8v", string.Format("{0}", errorCode));
        AppInfo.SendMultiLabelReport(TrackingEvent.P14, PageEvent.D80, messageData);
    }

    public static void ReportNavigation()
    {
        var messageData = new Dictionary<string, string>();
        // With an empty history, an empty string is sent.
        messageData.Add("b53a06", NavigationHistory.LastOrDefault() ?? string.Empty);
        var isFromGoToGet = "No";
        if (NavigationHistory != null && NavigationHistory.Count > 1)
        {
            // The entry before the current page is compared with the enum member's name. At least
            // two entries are needed, otherwise "No" is sent.
            isFromGoToGet = NavigationHistory[NavigationHistory.Count - 2] == string.Format("{0}", NavigationTarget.GoToGet) ? "Yes" : "No";
        }
        messageData.Add("fevp8v", isFromGoToGet);
        AppInfo.SendMultiLabelReport(TrackingEvent.P4, PageEvent.D13, messageData);
    }

    public static void ReportStatusText(string bootPage)
    {
        if (AppConfig.GetInstance().gui())
        {
            AppInfo.SendReport(TrackingEvent.P4, PageEvent.D14, bootPage);
        }
    }

    public static void ReportRecentActivity()
    {
        // LastReportTime defaults to DateTime.MinValue, so nothing is sent until it has been set
        // within the last 60 seconds.
        if ((DateTime.Now - LastReportTime).TotalSeconds < 60)
        {
            AppInfo.SendReport(TrackingEvent.P2, PageEvent.D8, RecentlyReported ? "Yes" : "No");
        }
    }

    public static void ReportDiskBios(DiskInfo localDiskInfo, BiosType biosType)
    {
        var messageData = new Dictionary<string, string>();
        // Both thresholds are binary sizes: 137438953472 is 128 × 1024³ bytes and 16106127360 is
        // 15 × 1024³ bytes. A value exactly at a threshold lands in the "LessThan" bucket, since
        // the tests are strict.
        messageData.Add("b53a06", localDiskInfo.Total_size > 137438953472L ? "128G" : "LessThan128G");
        messageData.Add("fevp8v", localDiskInfo.Total_Used_Size > 16106127360d ? "15G" : "LessThan15G");
        messageData.Add("p0oi00", string.Format("{0}", biosType));
        AppInfo.SendMultiLabelReport(TrackingEvent.P13, PageEvent.D50, messageData);
    }

    public static void ReportResultCode(bool isValidation, ErrorCode errorCode)
    {
        var messageData = new Dictionary<string, string>();
        messageData.Add("b53a06", isValidation ? "Success" : "Fail");
        // The numeric error code is sent only on failure.
        messageData.Add("fevp8v", isValidation ? string.Empty : string.Format("{0}", (int)errorCode));
        AppInfo.SendMultiLabelReport(TrackingEvent.P13, PageEvent.D54, messageData);
    }
}
