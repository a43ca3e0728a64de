/*
 * Turns the backup log entries held by BackupLogManager into a plain UTF-8 text report. The report
 * covers either every entry or only the failed-backup entries, newest first. Every label lives in
 * a public static field with an English default. LoadLabelOverrides replaces those fields from
 * Localizer, and the export methods read them at write time, so it must run before an export for
 * the report to be localized. Each export writes a header, then one block per entry from a
 * Write*Log method, then a footer. The helpers at the end turn Unix-second timestamps, byte counts
 * and error codes into the text those blocks print.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using WindowsBackUp.Manager;
using WindowsBackUp.Models.BackupBindingData;
using WindowsBackUp.Models.BackupDataBase;
using WindowsBackUp.Models.Enums;
using WindowsBackUp.Views;

/// <summary>
/// 备份日志帮助类
/// </summary>
public sealed class LogReportWriter
{
    #region 国际化字符串

    /// <summary>
    /// 日志标题
    /// </summary>
    public static string ExportTitle = "Total backup log";

    /// <summary>
    /// 筛选导出日志标题
    /// </summary>
    public static string FilteredExportTitle = "Backup log";

    /// <summary>
    /// 备份日志
    /// </summary>
    public static string CollectionLabel = "Backup log";

    /// <summary>
    /// 报告生成时间
    /// </summary>
    public static string ExportedAtLabel = "Report generated:";

    /// <summary>
    /// 日志总数
    /// </summary>
    public static string TotalLogCountLabel = "Total logs";

    /// <summary>
    /// 筛选后日志总数
    /// </summary>
    public static string FilteredCountLabel = "Filtered logs";

    /// <summary>
    /// 备份任务
    /// </summary>
    public static string TaskNameHeader = "Backup task";

    /// <summary>
    /// 任务名称前缀
    /// </summary>
    public static string TaskNameLabel = "Task name:";

    /// <summary>
    /// 操作类型
    /// </summary>
    public static string DetailHeader = "Operate type";

    /// <summary>
    /// 操作类型前缀
    /// </summary>
    public static string StatusLabel = "Operate type:";

    /// <summary>
    /// 任务已创建标签
    /// </summary>
    public static string CreateStatusText = "Backup task has been created.";

    /// <summary>
    /// 执行备份任务成功标签
    /// </summary>
    public static string SuccessStatusText = "Successfully execute backup task";

    /// <summary>
    /// 执行备份任务失败标签
    /// </summary>
    public static string FailedStatusText = "Failed to execute backup task";

    /// <summary>
    /// 执行还原任务成功标签
    /// </summary>
    public static string RestoreSuccessStatusText = "Successfully execute restore task";

    /// <summary>
    /// 执行还原任务失败标签
    /// </summary>
    public static string RestoreFailedStatusText = "Failed to execute restore task";

    /// <summary>
    /// 操作成功备份删除
    /// </summary>
    public static string DeleteSuccessStatusText = "Successfully delete backup document";

    /// <summary>
    /// 操作失败备份删除
    /// </summary>
    public static string DeleteFailedStatusText = "Failed to delete backup document";

    /// <summary>
    /// 用户导入标签
    /// </summary>
    public static string ImportStatusText = "User import";

    /// <summary>
    /// 未知操作标签
    /// </summary>
    public static string UnknownStatusLabel = "Unknown";

    /// <summary>
    /// 备份类型前缀
    /// </summary>
    public static string TypeLabel = "Backup type:";

    /// <summary>
    /// 备份文件名前缀
    /// </summary>
    public static string FileNameLabel = "Backup file name:";

    /// <summary>
    /// 备份路径前缀
    /// </summary>
    public static string FilePathLabel = "Backup path:";

    /// <summary>
    /// 文件大小前缀
    /// </summary>
    public static string FileSizeLabel = "File size:";

    /// <summary>
    /// 还原到路径前缀
    /// </summary>
    public static string RestorePathLabel = "Restore to path:";

    /// <summary>
    /// 还原类型前缀
    /// </summary>
    public static string RestoreModeLabel = "Restore type:";

    /// <summary>
    /// 失败原因前缀
    /// </summary>
    public static string FailedCauseLabel = "Failed cause:";

    /// <summary>
    /// 操作时间前缀
    /// </summary>
    public static string OperateTimeLabel = "Operation time:";

    /// <summary>
    /// 备份类型-文件
    /// </summary>
    public static string FilesTypeText = "Files";

    /// <summary>
    /// 备份类型-系统
    /// </summary>
    public static string SystemTypeText = "System";

    /// <summary>
    /// 备份类型-磁盘
    /// </summary>
    public static string DiskTypeText = "Disk";

    /// <summary>
    /// 备份类型-未知
    /// </summary>
    public static string UnknownTypeText = "Unknown";

    /// <summary>
    /// 备份时间
    /// </summary>
    public static string FullRestoreText = "Backup time";

    /// <summary>
    /// 默认还原
    /// </summary>
    public static string PartialRestoreText = "默认还原";

    /// <summary>
    /// 备份类型
    /// </summary>
    public static string TypeValueSeparator = "Backup type";

    /// <summary>
    /// 还原类型
    /// </summary>
    public static string RestoreLabel = "Restore type";

    /// <summary>
    /// 失败文件路径集合前缀
    /// </summary>
    public static string FailedFilesHeader = "Failed file path collection:";

    /// <summary>
    /// 还原失败文件路径集合
    /// </summary>
    public static string FailedFilesRestoreHeader = "Failed file path collection:";

    /// <summary>
    /// 单个日志的结束标签
    /// </summary>
    public static string FailureFooter = "The end of this log";

    /// <summary>
    /// 删除日志的结束标签
    /// </summary>
    public static string DeleteFooter = "Not yet began";

    /// <summary>
    /// 备份日志总结尾标签
    /// </summary>
    public static string ExportFooter = "End of backup logs";

    /// <summary>
    /// 筛选导出日志结尾标签
    /// </summary>
    public static string FilteredExportFooter = "End of filtered logs";

    /// <summary>
    /// 不适用标签
    /// </summary>
    public static string ExtraLabel = "Not applicable";

    /// <summary>
    /// 未知值标签
    /// </summary>
    public static string UnknownValueText = "Unknown";

    #endregion

    /// <summary>
    /// Replaces each label with the localized text when Localizer returns a non-null value, and
    /// keeps the current value when it returns null, so a missing resource falls back to the
    /// English default instead of blanking the label. Calling it again repeats the same lookups.
    /// </summary>
    public static void LoadLabelOverrides()
    {
        // One try covers every assignment. If a lookup throws, the fields already assigned keep
        // their localized text, the remaining fields keep their previous values, and the exception
        // is only logged.
        try
        {
            ExportTitle = Localizer.GetText("LanguageManager.GetText<BackupLog_Title_String>()") ?? ExportTitle;
            FilteredExportTitle = Localizer.GetText("LanguageManager.GetText<BackupLog_TitleBackup_String>()") ?? FilteredExportTitle;
            CollectionLabel = Localizer.GetText("LanguageManager.GetText<BackupLog_BackupLog_String>()") ?? CollectionLabel;
            ExportedAtLabel = Localizer.GetText("LanguageManager.GetText<BackupLog_ReportGeneratedTime_String>()") ?? ExportedAtLabel;
            TotalLogCountLabel = Localizer.GetText("LanguageManager.GetText<BackupLog_TotalLogs_String>()") ?? TotalLogCountLabel;
            FilteredCountLabel = Localizer.GetText("LanguageManager.GetText<BackupLog_FilteredLogs_String>()") ?? FilteredCountLabel;
            TaskNameHeader = Localizer.GetText("LanguageManager.GetText<BackupLog_BackupTask_String>()") ?? TaskNameHeader;
            TaskNameLabel = Localizer.GetText("LanguageManager.GetText<BackupLog_TaskNamePrefix_String>()") ?? TaskNameLabel;
            DetailHeader = Localizer.GetText("LanguageManager.GetText<BackupLog_OperateType_String>()") ?? DetailHeader;
            StatusLabel = Localizer.GetText("LanguageManager.GetText<BackupLog_OperateTypePrefix_String>()") ?? StatusLabel;
            CreateStatusText = Localizer.GetText("LanguageManager.GetText<BackupLog_ExcuteCreateTask_String>()") ?? CreateStatusText;
            SuccessStatusText = Localizer.GetText("LanguageManager.GetText<BackupLog_ExcuteBackupSuccess_String>()") ?? SuccessStatusText;
            FailedStatusText = Localizer.GetText("LanguageManager.GetText<BackupLog_ExcuteBackupFail_String>()") ?? FailedStatusText;
            RestoreSuccessStatusText = Localizer.GetText("LanguageManager.GetText<BackupLog_ExcuteRestoreSucess_String>()") ?? RestoreSuccessStatusText;
            RestoreFailedStatusText = Localizer.GetText("LanguageManager.GetText<BackupLog_ExcuteRestoreFail_String>()") ?? RestoreFailedStatusText;
            DeleteSuccessStatusText = Localizer.GetText("LanguageManager.GetText<BackupLog_DeleteDoccumentSucess_String>()") ?? DeleteSuccessStatusText;
            DeleteFailedStatusText = Localizer.GetText("LanguageManager.GetText<BackupLog_DeleteDoccumentFail_String>()") ?? DeleteFailedStatusText;
            ImportStatusText = Localizer.GetText("LanguageManager.GetText<BackupLog_UserImport_String>()") ?? ImportStatusText;
            UnknownStatusLabel = Localizer.GetText("LanguageManager.GetText<BackupLog_Unknow_String>()") ?? UnknownStatusLabel;
            TypeLabel = Localizer.GetText("LanguageManager.GetText<BackupLog_BackupTypePrefix_String>()") ?? TypeLabel;
            FileNameLabel = Localizer.GetText("LanguageManager.GetText<BackupLog_BackupFileNamePrefix_String>()") ?? FileNameLabel;
            FilePathLabel = Localizer.GetText("LanguageManager.GetText<BackupLog_BackupPathPrefix_String>()") ?? FilePathLabel;
            FileSizeLabel = Localizer.GetText("LanguageManager.GetText<BackupLog_FileSizePrefix_String>()") ?? FileSizeLabel;
            RestorePathLabel = Localizer.GetText("LanguageManager.GetText<BackupLog_RestoreToPathPrefix_String>()") ?? RestorePathLabel;
            RestoreModeLabel = Localizer.GetText("LanguageManager.GetText<BackupLog_RestoreTypePrefix_String>()") ?? RestoreModeLabel;
            FailedCauseLabel = Localizer.GetText("LanguageManager.GetText<BackupLog_FailedReasonPrefix_String>()") ?? FailedCauseLabel;
            OperateTimeLabel = Localizer.GetText("LanguageManager.GetText<BackupLog_OperateTimePrefix_String>()") ?? OperateTimeLabel;
            FilesTypeText = Localizer.GetText("LanguageManager.GetText<BackupLog_BackupFile_String>()") ?? FilesTypeText;
            SystemTypeText = Localizer.GetText("LanguageManager.GetText<BackupLog_System_String>()") ?? SystemTypeText;
            DiskTypeText = Localizer.GetText("LanguageManager.GetText<BackupLog_Disk_String>()") ?? DiskTypeText;
            // UnknownStatusLabel, UnknownTypeText and UnknownValueText all read the same resource
            // key, so after a successful lookup they hold the same text.
            UnknownTypeText = Localizer.GetText("LanguageManager.GetText<BackupLog_Unknow_String>()") ?? UnknownTypeText;
            FullRestoreText = Localizer.GetText("LanguageManager.GetText<BackupLog_BackupTime_String>()") ?? FullRestoreText;
            PartialRestoreText = Localizer.GetText("LanguageManager.GetText<BackupLog_PartialRestore_String>()") ?? PartialRestoreText;
            TypeValueSeparator = Localizer.GetText("LanguageManager.GetText<BackupLog_BackupType_String>()") ?? TypeValueSeparator;
            RestoreLabel = Localizer.GetText("LanguageManager.GetText<BackupLog_RestoreType_String>()") ?? RestoreLabel;
            FailedFilesHeader = Localizer.GetText("LanguageManager.GetText<BackupLog_FailedFilePathCollectionPrefix_String>()") ?? FailedFilesHeader;
            // The restore header reads a different key from FailedFilesHeader, so the two can be
            // localized differently even though their defaults match.
            FailedFilesRestoreHeader = Localizer.GetText("LanguageManager.GetText<BackupLog_FailedFilePathCollection_String>()") ?? FailedFilesRestoreHeader;
            FailureFooter = Localizer.GetText("LanguageManager.GetText<BackupLog_LogEnd_String>()") ?? FailureFooter;
            DeleteFooter = Localizer.GetText("LanguageManager.GetText<BackupLog_NotYetBegan_String>()") ?? DeleteFooter;
            ExportFooter = Localizer.GetText("LanguageManager.GetText<BackupLog_BackupLogEnd_String>()") ?? ExportFooter;
            FilteredExportFooter = Localizer.GetText("LanguageManager.GetText<BackupLog_FilteredLogEnd_String>()") ?? FilteredExportFooter;
            ExtraLabel = Localizer.GetText("LanguageManager.GetText<BackupLog_NotApplicable_String>()") ?? ExtraLabel;
            UnknownValueText = Localizer.GetText("LanguageManager.GetText<BackupLog_Unknow_String>()") ?? UnknownValueText;
        }
        catch (Exception ex)
        {
            // Only the exception message is kept, and the method returns normally, so callers
            // cannot tell that localization stopped partway.
            AppLogger3.LogInfo("公共方法：" + ex.Message);
        }
    }

    /// <summary>
    /// 导出日志
    /// </summary>
    /// <param name="fileName">导出到的路径</param>
    /// <returns>是否导出成功</returns>
    public static bool ExportAllLogs(string fileName)
    {
        // Any exception lands in the catch below, is logged and turns into a false result. That
        // includes opening the file (bad path, no access), a failing write, or a throwing lookup
        // inside a formatter. A file already opened is closed by the using block and keeps what
        // was written so far.
        try
        {
            // Reads the entries from BackupLogManager.Instance; the sort below works on a list
            // copy of them.
            var backupLogCollection = BackupLogManager.Instance.LogCollection;

            // 检查是否有日志可导出
            if (backupLogCollection == null || !backupLogCollection.Any())
            {
                // No file is created or overwritten in this case, so a true result does not mean
                // the target file exists.
                return true; // 没有日志可导出,视为成功
            }

            // 生成格式化的日志内容
            using (StreamWriter writer = new StreamWriter(fileName, false, Encoding.UTF8))
            {
                // 写入日志标题和头信息
                writer.WriteLine("=== " + ExportTitle);
                // The writer was opened with append set to false, so an existing file at the path
                // is replaced; Encoding.UTF8 also writes a byte order mark at the start.
                writer.WriteLine(new string('=', 50));
                // DateTime.Now is printed with the current culture's default date and time
                // pattern, so the header follows the user's regional settings.
                writer.WriteLine(string.Format("{0} {1}", ExportedAtLabel, DateTime.Now));
                // The count is of all entries, so it matches the number of blocks written below.
                writer.WriteLine(string.Format("{0} {1}", TotalLogCountLabel, backupLogCollection.Count));
                writer.WriteLine();

                // 按操作时间降序排序,最新的日志在前
                var sortedLogs = backupLogCollection.OrderByDescending(log => log.OperateTime).ToList();

                // 按照操作类型写入不同的日志信息
                foreach (var log in sortedLogs)
                {
                    // 分隔线
                    writer.WriteLine(new string('-', 80));
                    // Blocks come in OperateTime descending order; OrderByDescending is stable, so
                    // entries with equal timestamps keep their collection order.
                    writer.WriteLine();

                    // Picks the block layout from the entry's operate type. Each layout prints a
                    // different set of fields, and any value outside these eight cases goes to
                    // WriteUnknowLog, which also prints the raw type.
                    switch (log.ExcuteStatus)
                    {
                        case BackupLogType.CreateBackupTask:
                            WriteCreateTaskLog(writer, log);
                            break;
                        case BackupLogType.ExecuteBackupTaskSuccess:
                            WriteBackupSuccessLog(writer, log);
                            break;
                        case BackupLogType.ExecuteBackupTaskFailed:
                            WriteBackupFailLog(writer, log);
                            break;
                        case BackupLogType.ExecuteRestoreTaskSuccess:
                            WriteRestoreSuccessLog(writer, log);
                            break;
                        case BackupLogType.ExecuteRestoreTaskFailed:
                            WriteRestoreFailLog(writer, log);
                            break;
                        case BackupLogType.DeleteBackupSuccessDoccument:
                            WriteDeleteSuccessLog(writer, log);
                            break;
                        case BackupLogType.DeleteBackupFailDoccument:
                            WriteDeleteFailLog(writer, log);
                            break;
                        case BackupLogType.UserImport:
                            WriteUserImportLog(writer, log);
                            break;
                        default:
                            WriteUnknowLog(writer, log);
                            break;
                    }

                    writer.WriteLine(); // 每条日志后空行
                }

                // 日志结尾
                writer.WriteLine(new string('=', 50));
                // The footer is written only after every block succeeded, so a file without it was
                // cut short by an exception.
                writer.WriteLine(ExportFooter);
            }

            AppLogger3.LogInfo("日志已导出到: " + fileName);
            return true;
        }
        catch (Exception ex)
        {
            AppLogger3.LogError("导出日志失败: " + ex.Message);
            return false;
        }
    }

    /// <summary>
    /// 导出筛选后的日志
    /// </summary>
    /// <param name="filePath">文件路径</param>
    /// <returns></returns>
    public static bool ExportFilteredLogs(string filePath)
    {
        // Same flow and failure handling as ExportAllLogs, but only entries whose operate type is
        // UserImport are kept. Filtering, sorting and copying happen before the file
        // is opened, so an empty result never touches the disk.
        try
        {
            // 筛选并排序日志
            var sortedLogs = BackupLogManager.Instance.LogCollection?
                .Where(log => log.ExcuteStatus == BackupLogType.UserImport)
                .OrderByDescending(log => log.OperateTime)
                .ToList();

            // 检查是否有日志可导出
            if (sortedLogs == null || sortedLogs.Count == 0)
            {
                // Reached both when the manager has no collection, since the null-conditional
                // yields null, and when no entry is a user import; neither case creates a file.
                return true; // 没有日志可导出,视为成功
            }

            // 生成格式化的日志内容
            using (StreamWriter writer = new StreamWriter(filePath, false, Encoding.UTF8))
            {
                // 写入日志标题和头信息
                writer.WriteLine("=== " + FilteredExportTitle);
                writer.WriteLine(new string('=', 50));
                writer.WriteLine(string.Format("{0} {1}", ExportedAtLabel, DateTime.Now));
                // This count is of the filtered entries only, not of the whole collection.
                writer.WriteLine(string.Format("{0} {1}", FilteredCountLabel, sortedLogs.Count));
                writer.WriteLine();

                foreach (var log in sortedLogs)
                {
                    // 分隔线
                    writer.WriteLine(new string('-', 80));
                    writer.WriteLine();
                    WriteUserImportLog(writer, log);
                    writer.WriteLine(); // 每条日志后空行
                }

                // 日志结尾
                writer.WriteLine(new string('=', 50));
                // The filtered footer differs from ExportFooter, so the two report kinds end with
                // different lines.
                writer.WriteLine(FilteredExportFooter);
            }

            AppLogger3.LogInfo("日志已导出到: " + filePath);
            return true;
        }
        catch (Exception ex)
        {
            AppLogger3.LogError("导出日志失败: " + ex.Message);
            return false;
        }
    }

    /// <summary>
    /// 导出单个任务的日志
    /// </summary>
    /// <param name="taskId">任务ID</param>
    /// <param name="filePath">文件路径</param>
    /// <returns>是否导出成功</returns>
    public static bool ExportTaskLogs(long taskId, string filePath)
    {
        try
        {
            var sortedLogs = BackupLogManager.Instance.LogCollection?
                .Where(log => log.TaskId == taskId)
                .OrderByDescending(log => log.OperateTime)
                .ToList();

            if (sortedLogs == null || sortedLogs.Count == 0)
            {
                return true; // 没有日志可导出,视为成功
            }

            using (StreamWriter writer = new StreamWriter(filePath, false, Encoding.UTF8))
            {
                writer.WriteLine("=== " + ExportTitle);
                writer.WriteLine(new string('=', 50));
                writer.WriteLine(string.Format("{0} {1}", ExportedAtLabel, DateTime.Now));
                writer.WriteLine(string.Format("{0} {1}", TotalLogCountLabel, sortedLogs.Count));
                writer.WriteLine();

                foreach (var log in sortedLogs)
                {
                    writer.WriteLine(new string('-', 80));
                    writer.WriteLine();

                    switch (log.ExcuteStatus)
                    {
                        case BackupLogType.CreateBackupTask:
                            WriteCreateTaskLog(writer, log);
                            break;
                        case BackupLogType.ExecuteBackupTaskSuccess:
                            WriteBackupSuccessLog(writer, log);
                            break;
                        case BackupLogType.ExecuteBackupTaskFailed:
                            WriteBackupFailLog(writer, log);
                            break;
                        case BackupLogType.ExecuteRestoreTaskSuccess:
                            WriteRestoreSuccessLog(writer, log);
                            break;
                        case BackupLogType.ExecuteRestoreTaskFailed:
                            WriteRestoreFailLog(writer, log);
                            break;
                        case BackupLogType.DeleteBackupSuccessDoccument:
                            WriteDeleteSuccessLog(writer, log);
                            break;
                        case BackupLogType.DeleteBackupFailDoccument:
                            WriteDeleteFailLog(writer, log);
                            break;
                        case BackupLogType.UserImport:
                            WriteUserImportLog(writer, log);
                            break;
                        default:
                            WriteUnknowLog(writer, log);
                            break;
                    }

                    writer.WriteLine(); // 每条日志后空行
                }

                writer.WriteLine(new string('=', 50));
                writer.WriteLine(ExportFooter);
            }

            AppLogger3.LogInfo("日志已导出到: " + filePath);
            return true;
        }
        catch (Exception ex)
        {
            AppLogger3.LogError("导出日志失败: " + ex.Message);
            return false;
        }
    }

    /// <summary>
    /// 写入创建任务日志
    /// </summary>
    private static void WriteCreateTaskLog(StreamWriter writer, BackupLogModel log)
    {
        // Create blocks print operate type, task name, type, time, path and size, but no file
        // name.
        writer.WriteLine(StatusLabel + " " + CreateStatusText);
        writer.WriteLine(TaskNameLabel + " " + (log.TaskInfo?.TaskName ?? UnknownValueText));
        // The type line chains three labels. With the English defaults and a Files task it reads
        // "Backup type: Backup time:Backup type:Files". When TaskInfo is null the name falls back
        // to UnknownValueText, but the type falls back to BackupType.System, so the line shows the
        // System text rather than the unknown text.
        writer.WriteLine(TypeLabel + " " + FullRestoreText + ":" + TypeValueSeparator + ":" + GetBackupTypeText(log.TaskInfo?.TaskType ?? BackupType.System));
        // OperateTime holds Unix seconds; FormatTimestampToDateTime turns it into a local
        // DateTime, which string.Format prints in the current culture.
        writer.WriteLine(string.Format("{0} {1}", OperateTimeLabel, FormatTimestampToDateTime(log.OperateTime)));
        writer.WriteLine(FilePathLabel + " " + (log.BackupFilePath ?? UnknownValueText));
        writer.WriteLine(FileSizeLabel + " " + FormatFileSize(log.BackupFileSize));
    }

    /// <summary>
    /// 写入备份成功日志
    /// </summary>
    private static void WriteBackupSuccessLog(StreamWriter writer, BackupLogModel log)
    {
        // Successful backups add the file name to the create layout's fields and may list per-file
        // failures after the size.
        writer.WriteLine(StatusLabel + " " + SuccessStatusText);
        writer.WriteLine(TaskNameLabel + " " + (log.TaskInfo?.TaskName ?? UnknownValueText));
        writer.WriteLine(TypeLabel + " " + FullRestoreText + ":" + TypeValueSeparator + ":" + GetBackupTypeText(log.TaskInfo?.TaskType ?? BackupType.System));
        writer.WriteLine(string.Format("{0} {1}", OperateTimeLabel, FormatTimestampToDateTime(log.OperateTime)));
        writer.WriteLine(FileNameLabel + " " + (log.BackupFileName ?? UnknownValueText));
        writer.WriteLine(FilePathLabel + " " + (log.BackupFilePath ?? UnknownValueText));
        writer.WriteLine(FileSizeLabel + " " + FormatFileSize(log.BackupFileSize));

        // 写入失败文件路径集合
        if (log.FailedFilePath_Collection?.Count > 0)
        {
            // The ?.Count > 0 test is false when the collection is null, so no header appears
            // without entries. The ?? writes an empty line only if the public header field was set
            // to null from outside.
            writer.WriteLine(FailedFilesHeader ?? string.Empty);
            foreach (var failedFile in log.FailedFilePath_Collection)
            {
                // Each entry prints its key after an ERR_CODE_ prefix, then its value; key 5 gives
                // "ERR_CODE_5 " followed by the value. Unlike FormatFailReason, the key is written
                // as is and not looked up in Localizer.
                writer.WriteLine(string.Format("ERR_CODE_{0} {1}", failedFile.Key, failedFile.Value));
            }
        }
    }

    /// <summary>
    /// 写入备份失败日志
    /// </summary>
    private static void WriteBackupFailLog(StreamWriter writer, BackupLogModel log)
    {
        // Failed backups print the size and the localized failure cause, but no file name or path,
        // and close with FailureFooter.
        writer.WriteLine(StatusLabel + " " + FailedStatusText);
        writer.WriteLine(TaskNameLabel + " " + (log.TaskInfo?.TaskName ?? UnknownValueText));
        writer.WriteLine(TypeLabel + " " + FullRestoreText + ":" + TypeValueSeparator + ":" + GetBackupTypeText(log.TaskInfo?.TaskType ?? BackupType.System));
        writer.WriteLine(string.Format("{0} {1}", OperateTimeLabel, FormatTimestampToDateTime(log.OperateTime)));
        writer.WriteLine(FileSizeLabel + " " + FormatFileSize(log.BackupFileSize));
        // The cause is the text Localizer holds for the error code's key, not the raw code.
        writer.WriteLine(FailedCauseLabel + " " + FormatFailReason(log.FailedCause));

        // 写入失败文件路径集合
        if (log.FailedFilePath_Collection?.Count > 0)
        {
            writer.WriteLine(FailedFilesHeader ?? string.Empty);
            foreach (var failedFile in log.FailedFilePath_Collection)
            {
                writer.WriteLine(string.Format("ERR_CODE_{0} {1}", failedFile.Key, failedFile.Value));
            }
        }

        writer.WriteLine(FailureFooter ?? string.Empty);
    }

    /// <summary>
    /// 写入还原成功日志
    /// </summary>
    private static void WriteRestoreSuccessLog(StreamWriter writer, BackupLogModel log)
    {
        // Restore blocks use RestoreLabel in the type line, so with the defaults a System task
        // reads "Backup type: Restore type:System".
        writer.WriteLine(StatusLabel + " " + RestoreSuccessStatusText);
        writer.WriteLine(TaskNameLabel + " " + (log.TaskInfo?.TaskName ?? UnknownValueText));
        writer.WriteLine(TypeLabel + " " + RestoreLabel + ":" + GetBackupTypeText(log.TaskInfo?.TaskType ?? BackupType.System));
        writer.WriteLine(string.Format("{0} {1}", OperateTimeLabel, FormatTimestampToDateTime(log.OperateTime)));
        writer.WriteLine(FileNameLabel + " " + (log.BackupFileName ?? UnknownValueText));

        // 如果是系统备份,显示更详细的还原信息
        if (log.TaskInfo?.TaskType == BackupType.System)
        {
            // The restore mode line appears only for System tasks. A null TaskInfo makes the test
            // false, so the line is skipped even though the type line above fell back to System.
            // RestoreType 0 prints FullRestoreText and any other value prints PartialRestoreText.
            string restoreTypeText = log.RestoreType == 0 ? FullRestoreText : PartialRestoreText;
            writer.WriteLine(RestoreModeLabel + " " + restoreTypeText);
        }

        // A null restore path prints UnknownValueText, so the line is always present.
        writer.WriteLine(RestorePathLabel + " " + (log.RestorePath ?? UnknownValueText));

        // 写入失败文件路径集合
        if (log.FailedFilePath_Collection?.Count > 0)
        {
            // Successful restores reuse the backup header FailedFilesHeader, while failed restores
            // use FailedFilesRestoreHeader.
            writer.WriteLine(FailedFilesHeader ?? string.Empty);
            foreach (var failedFile in log.FailedFilePath_Collection)
            {
                writer.WriteLine(string.Format("ERR_CODE_{0} {1}", failedFile.Key, failedFile.Value));
            }
        }
    }

    /// <summary>
    /// 写入还原失败日志
    /// </summary>
    private static void WriteRestoreFailLog(StreamWriter writer, BackupLogModel log)
    {
        writer.WriteLine(StatusLabel + " " + RestoreFailedStatusText);
        writer.WriteLine(TaskNameLabel + " " + (log.TaskInfo?.TaskName ?? UnknownValueText));
        writer.WriteLine(TypeLabel + " " + RestoreLabel + ":" + GetBackupTypeText(log.TaskInfo?.TaskType ?? BackupType.System));
        writer.WriteLine(string.Format("{0} {1}", OperateTimeLabel, FormatTimestampToDateTime(log.OperateTime)));
        writer.WriteLine(FileNameLabel + " " + (log.BackupFileName ?? UnknownValueText));
        writer.WriteLine(FailedCauseLabel + " " + FormatFailReason(log.FailedCause));

        // 写入失败文件路径集合
        if (log.FailedFilePath_Collection?.Count > 0)
        {
            // This is the only block that uses the restore-specific header for its failed-file
            // list.
            writer.WriteLine(FailedFilesRestoreHeader ?? string.Empty);
            foreach (var failedFile in log.FailedFilePath_Collection)
            {
                writer.WriteLine(string.Format("ERR_CODE_{0} {1}", failedFile.Key, failedFile.Value));
            }
        }

        // Both failure layouts end with the same footer, so a reader can find where each failure
        // block stops.
        writer.WriteLine(FailureFooter ?? string.Empty);
    }

    /// <summary>
    /// 写入删除成功日志
    /// </summary>
    private static void WriteDeleteSuccessLog(StreamWriter writer, BackupLogModel log)
    {
        // Successful deletes print no type or path, and close with DeleteFooter instead of
        // FailureFooter.
        writer.WriteLine(StatusLabel + " " + DeleteSuccessStatusText);
        writer.WriteLine(TaskNameLabel + " " + (log.TaskInfo?.TaskName ?? UnknownValueText));
        writer.WriteLine(string.Format("{0} {1}", OperateTimeLabel, FormatTimestampToDateTime(log.OperateTime)));
        writer.WriteLine(FileNameLabel + " " + (log.BackupFileName ?? UnknownValueText));
        writer.WriteLine(FileSizeLabel + " " + FormatFileSize(log.BackupFileSize));
        writer.WriteLine(DeleteFooter ?? string.Empty);
    }

    /// <summary>
    /// 写入删除失败日志
    /// </summary>
    private static void WriteDeleteFailLog(StreamWriter writer, BackupLogModel log)
    {
        // Failed deletes print only operate type, task name, time and cause, with no footer line.
        writer.WriteLine(StatusLabel + " " + DeleteFailedStatusText);
        writer.WriteLine(TaskNameLabel + " " + (log.TaskInfo?.TaskName ?? UnknownValueText));
        writer.WriteLine(string.Format("{0} {1}", OperateTimeLabel, FormatTimestampToDateTime(log.OperateTime)));
        writer.WriteLine(FailedCauseLabel + " " + FormatFailReason(log.FailedCause));
    }

    /// <summary>
    /// 写入用户导入日志
    /// </summary>
    private static void WriteUserImportLog(StreamWriter writer, BackupLogModel log)
    {
        // Import blocks have no task name or type line; they show both the backup path and the
        // restore path.
        writer.WriteLine(StatusLabel + " " + ImportStatusText);
        writer.WriteLine(string.Format("{0} {1}", OperateTimeLabel, FormatTimestampToDateTime(log.OperateTime)));
        writer.WriteLine(FileNameLabel + " " + (log.BackupFileName ?? UnknownValueText));
        writer.WriteLine(FilePathLabel + " " + (log.BackupFilePath ?? UnknownValueText));
        writer.WriteLine(FileSizeLabel + " " + FormatFileSize(log.BackupFileSize));
        writer.WriteLine(RestorePathLabel + " " + (log.RestorePath ?? UnknownValueText));
    }

    /// <summary>
    /// 写入未知操作日志
    /// </summary>
    private static void WriteUnknowLog(StreamWriter writer, BackupLogModel log)
    {
        // Passing the enum to string.Format prints its ToString: the member name when the value is
        // defined, otherwise its number. An undefined 42 gives "Operate type: Unknown 42" with the
        // defaults.
        writer.WriteLine(string.Format("{0} {1} {2}", StatusLabel, UnknownStatusLabel, log.ExcuteStatus));
        writer.WriteLine(TaskNameLabel + " " + (log.TaskInfo?.TaskName ?? UnknownValueText));
        writer.WriteLine(string.Format("{0} {1}", OperateTimeLabel, FormatTimestampToDateTime(log.OperateTime)));
        writer.WriteLine(FileSizeLabel + " " + FormatFileSize(log.BackupFileSize));
    }

    /// <summary>
    /// 获取备份类型文本
    /// </summary>
    private static string GetBackupTypeText(BackupType backupType)
    {
        // Files, System and Disk map to their label fields; any other value, including an
        // undefined number, maps to UnknownTypeText.
        switch (backupType)
        {
            case BackupType.Files:
                return FilesTypeText;
            case BackupType.System:
                return SystemTypeText;
            case BackupType.Disk:
                return DiskTypeText;
            default:
                return UnknownTypeText;
        }
    }

    /// <summary>
    /// 错误码格式化
    /// </summary>
    /// <param name="errorCode"></param>
    /// <returns></returns>
    private static string FormatFailReason(ErrorCode errorCode)
    {
        // Builds the resource key from the code's numeric value, so a code with value 3 gives
        // "ERR_CODE_3", and returns whatever Localizer yields for that key.
        string errorString = "ERR_CODE_" + (int)errorCode;
        return Localizer.GetText(errorString);
    }

    /// <summary>
    /// 将时间戳格式化为日期时间字符串
    /// </summary>
    private static DateTime FormatTimestampToDateTime(long timestamp)
    {
        // Treats the timestamp as seconds since the Unix epoch in UTC, then converts it to the
        // machine's local zone; 3600 is one hour after the epoch, shifted by the local offset. A
        // value beyond DateTime's range makes AddSeconds throw, which aborts the whole export
        // through its catch.
        DateTime dateTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        return dateTime.AddSeconds(timestamp).ToLocalTime();
    }

    /// <summary>
    /// 格式化文件大小
    /// </summary>
    private static string FormatFileSize(double sizeInBytes)
    {
        try
        {
            // Picks the largest binary unit the value reaches and prints two decimals: 1536 gives
            // "1.50 KB" and 5368709120 gives "5.00 GB". The TB bound is built from longs because
            // 1024 to the fourth power does not fit in an int; the smaller bounds do.
            if (sizeInBytes >= 1024L * 1024L * 1024L * 1024L)
            {
                return String.Format("{0:F2} TB", sizeInBytes / (1024.0 * 1024.0 * 1024.0 * 1024.0));
            }
            else if (sizeInBytes >= 1024 * 1024 * 1024)
            {
                return String.Format("{0:F2} GB", sizeInBytes / (1024.0 * 1024.0 * 1024.0));
            }
            else if (sizeInBytes >= 1024 * 1024)
            {
                return String.Format("{0:F2} MB", sizeInBytes / (1024.0 * 1024.0));
            }
            else if (sizeInBytes >= 1024)
            {
                return String.Format("{0:F2} KB", sizeInBytes / 1024.0);
            }
        }
        catch { }

        // Values under 1024, including zero and negatives, print as the plain number with a B
        // suffix, so 512 gives "512 B".
        return String.Format("{0} B", sizeInBytes);
    }
}
