/*
 * Builds plain-text UTF-8 reports from the backup log history in
 * BackupLogManager.Instance.LogCollection. The labels in those reports are public static strings.
 * Each starts with a value from ExecutionGuard.aup, and LoadSettings replaces it with a
 * translation from LanguageManager. Every helper reads these labels when it runs, so LoadSettings
 * must be called before an export for the report to be translated. ExportAllLogs writes every
 * entry newest first and sends each one, by its ExcuteStatus, to one Write…Entry helper.
 * ExportCollectionLogs writes only UserImport entries. The helpers share GetBackupTypeText,
 * GetErrorText, ToLocalDateTime and FormatFileSize to turn raw fields into display text.
 */
using AppResources = WindowsBackUp.Views;
using System;
using System.IO;
using System.Linq;
using System.Text;

using WindowsBackUp.Manager;
using WindowsBackUp.Models;
using BackupBindingData = WindowsBackUp.Models.BackupBindingData;
using WindowsBackUp.Models.Enums;
using WindowsBackUp.Views;


/// <summary>
/// Holds no instance state, because every member is static. The labels are therefore shared by the
/// whole process, and any assignment to one affects every later report.
/// </summary>
public sealed class BackupLogReporter
{
    /// <summary>
    /// These initial values are used for any label until LoadSettings assigns it. The fields are
    /// public and writable, so other code can replace them as well.
    /// </summary>
    public static string ReportTitle = ExecutionGuard.aup(249299969);
    /// <summary>
    /// Each of these fields is read by the entry helpers at write time, not copied when an export
    /// starts.
    /// </summary>
    public static string ListReportTitle = ExecutionGuard.aup(249300206);
    public static string SecondaryLabel = ExecutionGuard.aup(249300183);
    public static string GeneratedAtLabel = ExecutionGuard.aup(249300160);
    public static string CountLabel = ExecutionGuard.aup(249300143);
    public static string ListCountLabel = ExecutionGuard.aup(249300124);
    public static string DetailLabel = ExecutionGuard.aup(249300099);
    public static string TaskNameLabel = ExecutionGuard.aup(249300338);
    public static string OperatorLabel = ExecutionGuard.aup(249300321);
    public static string RecordLabel = ExecutionGuard.aup(249300304);
    public static string CreateBackupText = ExecutionGuard.aup(249300287);
    public static string BackupSuccessText = ExecutionGuard.aup(249300268);
    public static string BackupFailedText = ExecutionGuard.aup(249300245);
    public static string RestoreSuccessText = ExecutionGuard.aup(249300478);
    public static string RestoreFailedText = ExecutionGuard.aup(249300455);
    public static string DeleteSuccessText = ExecutionGuard.aup(249300432);
    public static string DeleteFailedText = ExecutionGuard.aup(249300405);
    public static string UserImportText = ExecutionGuard.aup(249300378);
    public static string UnknownStatusLabel = ExecutionGuard.aup(249300363);
    public static string TaskTypeLabel = ExecutionGuard.aup(249300352);
    public static string FileNameLabel = ExecutionGuard.aup(249300591);
    public static string FilePathLabel = ExecutionGuard.aup(249300574);
    public static string FileSizeLabel = ExecutionGuard.aup(249300553);
    public static string RestorePathLabel = ExecutionGuard.aup(249300536);
    public static string RestoreModeLabel = ExecutionGuard.aup(249300519);
    public static string FailedCauseLabel = ExecutionGuard.aup(249300502);
    public static string OperateTimeLabel = ExecutionGuard.aup(249300485);
    public static string FilesTypeText = ExecutionGuard.aup(249300724);
    public static string SystemTypeText = ExecutionGuard.aup(249300713);
    public static string DiskTypeText = ExecutionGuard.aup(249300702);
    /// <summary>
    /// UnknownTypeText, UnknownStatusLabel and UnknownTaskName are built from the same
    /// ExecutionGuard.aup argument, so they start out with identical text.
    /// </summary>
    public static string UnknownTypeText = ExecutionGuard.aup(249300363);
    public static string FullRestoreText = ExecutionGuard.aup(249300685);
    public static string PartialRestoreText = ExecutionGuard.aup(249300674);
    /// <summary>
    /// Used only in the type line of create and backup entries, where it sits between two copies of
    /// the ExecutionGuard.aup(249306960) piece.
    /// </summary>
    public static string TypeSeparatorLabel = ExecutionGuard.aup(249300663);
    public static string RestoreTypeLabel = ExecutionGuard.aup(249300652);
    public static string FailedFilesHeader = ExecutionGuard.aup(249300641);
    public static string RestoreFailedFilesHeader = ExecutionGuard.aup(249300616);
    public static string FailedFilesFooter = ExecutionGuard.aup(249300853);
    public static string DeleteFooter = ExecutionGuard.aup(249300798);
    public static string ReportFooter = ExecutionGuard.aup(249300767);
    public static string ListReportFooter = ExecutionGuard.aup(249300748);
    public static string SpareLabel = ExecutionGuard.aup(249300977);
    /// <summary>
    /// Although named for task names, this text is also the fallback for null file names, file
    /// paths and restore paths in every helper.
    /// </summary>
    public static string UnknownTaskName = ExecutionGuard.aup(249300363);


    /// <summary>
    /// Each label keeps its current value when Translate returns null. After a successful call, a
    /// later null therefore keeps the earlier translation, not the initializer. If an exception
    /// stops the sequence, labels already assigned stay translated and the rest keep their previous
    /// text. The error is only logged, never rethrown.
    /// </summary>
    public static void LoadSettings()
    {
        // The try covers the whole sequence of assignments, so the first lookup that throws skips
        // all the lookups after it.
        try
        {
            // Every lookup passes a key built by ExecutionGuard.aup to Translate. The `?? field`
            // form reads the field's current value, which is what lets the labels from an earlier
            // call survive.
            ReportTitle = AppResources.LanguageManager.Translate(ExecutionGuard.aup(249300956)) ?? ReportTitle;
            ListReportTitle = AppResources.LanguageManager.Translate(ExecutionGuard.aup(249300913)) ?? ListReportTitle;
            SecondaryLabel = AppResources.LanguageManager.Translate(ExecutionGuard.aup(249299071)) ?? SecondaryLabel;
            GeneratedAtLabel = AppResources.LanguageManager.Translate(ExecutionGuard.aup(249299018)) ?? GeneratedAtLabel;
            CountLabel = AppResources.LanguageManager.Translate(ExecutionGuard.aup(249298983)) ?? CountLabel;
            ListCountLabel = AppResources.LanguageManager.Translate(ExecutionGuard.aup(249298945)) ?? ListCountLabel;
            DetailLabel = AppResources.LanguageManager.Translate(ExecutionGuard.aup(249299158)) ?? DetailLabel;
            TaskNameLabel = AppResources.LanguageManager.Translate(ExecutionGuard.aup(249299127)) ?? TaskNameLabel;
            OperatorLabel = AppResources.LanguageManager.Translate(ExecutionGuard.aup(249299097)) ?? OperatorLabel;
            RecordLabel = AppResources.LanguageManager.Translate(ExecutionGuard.aup(249299320)) ?? RecordLabel;
            CreateBackupText = AppResources.LanguageManager.Translate(ExecutionGuard.aup(249299288)) ?? CreateBackupText;
            BackupSuccessText = AppResources.LanguageManager.Translate(ExecutionGuard.aup(249299247)) ?? BackupSuccessText;
            BackupFailedText = AppResources.LanguageManager.Translate(ExecutionGuard.aup(249299454)) ?? BackupFailedText;
            RestoreSuccessText = AppResources.LanguageManager.Translate(ExecutionGuard.aup(249299406)) ?? RestoreSuccessText;
            RestoreFailedText = AppResources.LanguageManager.Translate(ExecutionGuard.aup(249299356)) ?? RestoreFailedText;
            DeleteSuccessText = AppResources.LanguageManager.Translate(ExecutionGuard.aup(249299563)) ?? DeleteSuccessText;
            DeleteFailedText = AppResources.LanguageManager.Translate(ExecutionGuard.aup(249299511)) ?? DeleteFailedText;
            UserImportText = AppResources.LanguageManager.Translate(ExecutionGuard.aup(249299462)) ?? UserImportText;
            UnknownStatusLabel = AppResources.LanguageManager.Translate(ExecutionGuard.aup(249299689)) ?? UnknownStatusLabel;
            TaskTypeLabel = AppResources.LanguageManager.Translate(ExecutionGuard.aup(249299670)) ?? TaskTypeLabel;
            FileNameLabel = AppResources.LanguageManager.Translate(ExecutionGuard.aup(249299640)) ?? FileNameLabel;
            FilePathLabel = AppResources.LanguageManager.Translate(ExecutionGuard.aup(249299608)) ?? FilePathLabel;
            FileSizeLabel = AppResources.LanguageManager.Translate(ExecutionGuard.aup(249299825)) ?? FileSizeLabel;
            RestorePathLabel = AppResources.LanguageManager.Translate(ExecutionGuard.aup(249299793)) ?? RestorePathLabel;
            RestoreModeLabel = AppResources.LanguageManager.Translate(ExecutionGuard.aup(249299760)) ?? RestoreModeLabel;
            FailedCauseLabel = AppResources.LanguageManager.Translate(ExecutionGuard.aup(249299727)) ?? FailedCauseLabel;
            OperateTimeLabel = AppResources.LanguageManager.Translate(ExecutionGuard.aup(249299948)) ?? OperateTimeLabel;
            FilesTypeText = AppResources.LanguageManager.Translate(ExecutionGuard.aup(249299912)) ?? FilesTypeText;
            SystemTypeText = AppResources.LanguageManager.Translate(ExecutionGuard.aup(249299875)) ?? SystemTypeText;
            DiskTypeText = AppResources.LanguageManager.Translate(ExecutionGuard.aup(249306237)) ?? DiskTypeText;
            // This key is the same one used for UnknownStatusLabel and UnknownTaskName. After a
            // successful lookup, all three hold the same translated text.
            UnknownTypeText = AppResources.LanguageManager.Translate(ExecutionGuard.aup(249299689)) ?? UnknownTypeText;
            FullRestoreText = AppResources.LanguageManager.Translate(ExecutionGuard.aup(249306192)) ?? FullRestoreText;
            PartialRestoreText = AppResources.LanguageManager.Translate(ExecutionGuard.aup(249306159)) ?? PartialRestoreText;
            TypeSeparatorLabel = AppResources.LanguageManager.Translate(ExecutionGuard.aup(249306130)) ?? TypeSeparatorLabel;
            RestoreTypeLabel = AppResources.LanguageManager.Translate(ExecutionGuard.aup(249306349)) ?? RestoreTypeLabel;
            FailedFilesHeader = AppResources.LanguageManager.Translate(ExecutionGuard.aup(249306311)) ?? FailedFilesHeader;
            RestoreFailedFilesHeader = AppResources.LanguageManager.Translate(ExecutionGuard.aup(249306269)) ?? RestoreFailedFilesHeader;
            FailedFilesFooter = AppResources.LanguageManager.Translate(ExecutionGuard.aup(249306493)) ?? FailedFilesFooter;
            DeleteFooter = AppResources.LanguageManager.Translate(ExecutionGuard.aup(249306454)) ?? DeleteFooter;
            ReportFooter = AppResources.LanguageManager.Translate(ExecutionGuard.aup(249306407)) ?? ReportFooter;
            ListReportFooter = AppResources.LanguageManager.Translate(ExecutionGuard.aup(249306623)) ?? ListReportFooter;
            SpareLabel = AppResources.LanguageManager.Translate(ExecutionGuard.aup(249306573)) ?? SpareLabel;
            UnknownTaskName = AppResources.LanguageManager.Translate(ExecutionGuard.aup(249299689)) ?? UnknownTaskName;
        }
        catch (System.Exception ex)
        {
            // Only the exception message is logged, at info level. The method returns normally, so
            // a caller cannot tell that some labels kept their old text.
            AppLogger3.LogInfo(ExecutionGuard.aup(249306529) + ex.Message);
        }
    }


    /// <summary>
    /// Returns true when the report was written or when there was nothing to write. Returns false
    /// when any step throws, such as opening the file, converting a timestamp or formatting a line.
    /// If the failure happens after the file is opened, the partly written file stays on disk while
    /// the result is false.
    /// </summary>
    public static bool ExportAllLogs(string filePath)
    {
        try
        {
            // No ToList snapshot is taken here. The collection is enumerated by Any, and again by
            // the sort when the foreach starts, while the header count is read from Count before
            // the sort runs.
            var logs = BackupLogManager.Instance.LogCollection;
            // A null or empty history returns true without creating or overwriting the file. A
            // true result therefore does not prove that a file exists at filePath.
            if (logs is null || !logs.Any())
                return true;

            // The target is overwritten, not appended to, and Encoding.UTF8 makes the writer emit
            // a byte order mark at the start of the file.
            using (StreamWriter writer = new StreamWriter(filePath, false, Encoding.UTF8))
            {
                // The ExecutionGuard.aup(249306750) piece comes first, followed by whatever
                // ReportTitle holds at this moment.
                writer.WriteLine($"{ExecutionGuard.aup(249306750)}{ReportTitle}");
                // Report framing uses 50-character rules, while entries are separated by
                // 80-character rules.
                writer.WriteLine(new string('=', 50));
                // The format from ExecutionGuard.aup(249306729) is reused for every
                // label-and-value line that carries a date. No format provider is passed, so the
                // date is formatted with the current culture.
                writer.WriteLine(string.Format(ExecutionGuard.aup(249306729), GeneratedAtLabel, DateTime.Now));
                // The count includes entries that later go to WriteUnknownEntry, so it matches the
                // number of entries written.
                writer.WriteLine(string.Format(ExecutionGuard.aup(249315563), CountLabel, logs.Count));
                writer.WriteLine();

                // The sort is stable, so entries with equal OperateTime keep their order from the
                // collection.
                foreach (var log in from x in logs
                                    orderby x.OperateTime descending
                                    select x)
                {
                    // Each entry is framed by a rule and a blank line here and another blank line
                    // after the helper. The helpers themselves write no separators.
                    writer.WriteLine(new string('-', 80));
                    writer.WriteLine();

                    // Exactly one helper runs for each entry, chosen by ExcuteStatus.
                    switch (log.ExcuteStatus)
                    {
                        case BackupLogType.CreateBackupTask:
                            WriteCreateBackupEntry(writer, log);
                            break;

                        case BackupLogType.ExecuteBackupTaskSuccess:
                            WriteBackupSuccessEntry(writer, log);
                            break;

                        case BackupLogType.ExecuteBackupTaskFailed:
                            WriteBackupFailedEntry(writer, log);
                            break;

                        case BackupLogType.ExecuteRestoreTaskSuccess:
                            WriteRestoreSuccessEntry(writer, log);
                            break;

                        case BackupLogType.ExecuteRestoreTaskFailed:
                            WriteRestoreFailedEntry(writer, log);
                            break;

                        case BackupLogType.DeleteBackupSuccessDoccument:
                            WriteDeleteSuccessEntry(writer, log);
                            break;

                        case BackupLogType.DeleteBackupFailDoccument:
                            WriteDeleteFailedEntry(writer, log);
                            break;

                        case BackupLogType.UserImport:
                            WriteUserImportEntry(writer, log);
                            break;

                        // Values not listed above still appear in the report instead of being
                        // dropped.
                        default:
                            WriteUnknownEntry(writer, log);
                            break;
                    }

                    writer.WriteLine();
                }

                // The closing rule follows the blank line written after the last entry.
                writer.WriteLine(new string('=', 50));
                writer.WriteLine(ReportFooter);
            }

            // This runs only after the using block has disposed the writer, so the file is flushed
            // and closed before success is logged.
            AppLogger3.LogInfo(ExecutionGuard.aup(249306695) + filePath);
            return true;
        }
        catch (Exception ex)
        {
            // The same handling applies wherever the failure occurs. Only the message is kept, and
            // no exception reaches the caller.
            AppLogger3.LogError(ExecutionGuard.aup(249306662) + ex.Message);
            return false;
        }
    }


    /// <summary>
    /// Follows ExportAllLogs line for line, including the prefix, the 50-character rules and the
    /// shared format strings. It differs in two ways: it uses ListReportTitle, ListCountLabel and
    /// ListReportFooter, and it writes only UserImport entries. It returns true on success or on an
    /// empty result, and false after logging any exception.
    /// </summary>
    public static bool ExportCollectionLogs(string filePath)
    {
        try
        {
            // If LogCollection is null, the whole chain yields null. ToList takes a snapshot, so
            // the loop below does not see later changes to the collection.
            var logs = BackupLogManager.Instance.LogCollection
                        ?.Where(l => l.ExcuteStatus == BackupLogType.UserImport)
                        .OrderByDescending(l => l.OperateTime)
                        .ToList();

            // An empty filter result also returns true and leaves any existing file untouched.
            if (logs is null || !CollectionHelpers.HasItems(logs))
                return true;

            // As in ExportAllLogs, the file is overwritten and starts with a UTF-8 byte order
            // mark.
            using (StreamWriter writer = new StreamWriter(filePath, false, Encoding.UTF8))
            {
                writer.WriteLine($"{ExecutionGuard.aup(249306750)}{ListReportTitle}");
                writer.WriteLine(new string('=', 50));
                writer.WriteLine(string.Format(ExecutionGuard.aup(249306729), GeneratedAtLabel, DateTime.Now));
                // The count is that of the filtered list, so it leaves out every entry that is not
                // a UserImport entry.
                writer.WriteLine(string.Format(ExecutionGuard.aup(249315563), ListCountLabel, logs.Count));
                writer.WriteLine();

                // The list is already sorted newest first and is a snapshot, so the loop iterates
                // it unchanged.
                foreach (var log in logs)
                {
                    writer.WriteLine(new string('-', 80));
                    writer.WriteLine();

                    // The filter above keeps only UserImport entries, so no dispatch on
                    // ExcuteStatus is needed here.
                    WriteUserImportEntry(writer, log);
                    writer.WriteLine();
                }

                writer.WriteLine(new string('=', 50));
                writer.WriteLine(ListReportFooter);
            }

            // The success and failure messages use different ExecutionGuard.aup keys from those in
            // ExportAllLogs, so the logs show which export ran.
            AppLogger3.LogInfo(ExecutionGuard.aup(249306629) + filePath);
            return true;
        }
        catch (Exception ex)
        {
            AppLogger3.LogError(ExecutionGuard.aup(249306848) + ex.Message);
            return false;
        }
    }


    /// <summary>
    /// Writes the record kind, task name, type, time, backup path and size. Unlike the
    /// backup-success helper, it writes no file name and no list of failed files.
    /// </summary>
    private static void WriteCreateBackupEntry(StreamWriter writer, BackupBindingData.BackupLogModel log)
    {
        // Every label-and-value line in the helpers joins the label and the value with the same
        // ExecutionGuard.aup(249303004) piece.
        writer.WriteLine($"{RecordLabel}{ExecutionGuard.aup(249303004)}{CreateBackupText}");
        // Missing TaskInfo shows the UnknownTaskName text instead of a blank.
        writer.WriteLine($"{TaskNameLabel}{ExecutionGuard.aup(249303004)}{log.TaskInfo?.TaskName ?? UnknownTaskName}");
        // When TaskInfo is null, the type is reported as System.
        writer.WriteLine($"{TaskTypeLabel}{ExecutionGuard.aup(249303004)}{FullRestoreText}{ExecutionGuard.aup(249306960)}{TypeSeparatorLabel}{ExecutionGuard.aup(249306960)}{GetBackupTypeText(log.TaskInfo?.TaskType ?? BackupType.System)}");
        // Uses the same date format as the report header. ToLocalDateTime can throw for an
        // out-of-range timestamp, which ends the whole export with false.
        writer.WriteLine(string.Format(ExecutionGuard.aup(249306729), OperateTimeLabel, ToLocalDateTime(log.OperateTime)));

        writer.WriteLine($"{FilePathLabel}{ExecutionGuard.aup(249303004)}{log.BackupFilePath ?? UnknownTaskName}");
        // BackupFileSize goes to FormatFileSize as a double, so, for example, 2048 is shown as 2.0
        // in the KB unit.
        writer.WriteLine($"{FileSizeLabel}{ExecutionGuard.aup(249303004)}{FormatFileSize(log.BackupFileSize)}");
    }


    /// <summary>
    /// Writes the same first four lines as the create entry, then the file name, path and size, and
    /// then any failed files. It ends without a footer.
    /// </summary>
    private static void WriteBackupSuccessEntry(StreamWriter writer, BackupBindingData.BackupLogModel log)
    {
        writer.WriteLine($"{RecordLabel}{ExecutionGuard.aup(249303004)}{BackupSuccessText}");
        writer.WriteLine($"{TaskNameLabel}{ExecutionGuard.aup(249303004)}{log.TaskInfo?.TaskName ?? UnknownTaskName}");
        writer.WriteLine($"{TaskTypeLabel}{ExecutionGuard.aup(249303004)}{FullRestoreText}{ExecutionGuard.aup(249306960)}{TypeSeparatorLabel}{ExecutionGuard.aup(249306960)}{GetBackupTypeText(log.TaskInfo?.TaskType ?? BackupType.System)}");
        writer.WriteLine(string.Format(ExecutionGuard.aup(249306729), OperateTimeLabel, ToLocalDateTime(log.OperateTime)));

        writer.WriteLine($"{FileNameLabel}{ExecutionGuard.aup(249303004)}{log.BackupFileName ?? UnknownTaskName}");
        writer.WriteLine($"{FilePathLabel}{ExecutionGuard.aup(249303004)}{log.BackupFilePath ?? UnknownTaskName}");
        writer.WriteLine($"{FileSizeLabel}{ExecutionGuard.aup(249303004)}{FormatFileSize(log.BackupFileSize)}");

        // The lifted comparison is false for a null collection, so neither the header nor any rows
        // are written.
        if (log.FailedFilePath_Collection?.Count > 0)
        {
            // A null header still produces a blank line, because a blank line is written either
            // way.
            writer.WriteLine(FailedFilesHeader ?? string.Empty);
            foreach (var file in log.FailedFilePath_Collection)
            {
                // Each failed file is written as one line from its Key and Value through a shared
                // format.
                writer.WriteLine(string.Format(ExecutionGuard.aup(249306952), file.Key, file.Value));
            }
        }
    }


    /// <summary>
    /// Omits the file name and path but adds the failure cause. The failed-file block is followed
    /// by FailedFilesFooter every time.
    /// </summary>
    private static void WriteBackupFailedEntry(StreamWriter writer, BackupBindingData.BackupLogModel log)
    {
        writer.WriteLine($"{RecordLabel}{ExecutionGuard.aup(249303004)}{BackupFailedText}");
        writer.WriteLine($"{TaskNameLabel}{ExecutionGuard.aup(249303004)}{log.TaskInfo?.TaskName ?? UnknownTaskName}");
        writer.WriteLine($"{TaskTypeLabel}{ExecutionGuard.aup(249303004)}{FullRestoreText}{ExecutionGuard.aup(249306960)}{TypeSeparatorLabel}{ExecutionGuard.aup(249306960)}{GetBackupTypeText(log.TaskInfo?.TaskType ?? BackupType.System)}");
        writer.WriteLine(string.Format(ExecutionGuard.aup(249306729), OperateTimeLabel, ToLocalDateTime(log.OperateTime)));

        writer.WriteLine($"{FileSizeLabel}{ExecutionGuard.aup(249303004)}{FormatFileSize(log.BackupFileSize)}");
        // The cause text comes from a translation lookup keyed by the numeric ErrorCode. An
        // unknown code gives an empty value.
        writer.WriteLine($"{FailedCauseLabel}{ExecutionGuard.aup(249303004)}{GetErrorText(log.FailedCause)}");

        if (log.FailedFilePath_Collection?.Count > 0)
        {
            writer.WriteLine(FailedFilesHeader ?? string.Empty);
            foreach (var file in log.FailedFilePath_Collection)
            {
                writer.WriteLine(string.Format(ExecutionGuard.aup(249306952), file.Key, file.Value));
            }
        }

        // The footer is written even when no failed files were listed.
        writer.WriteLine(FailedFilesFooter ?? string.Empty);
    }


    /// <summary>
    /// Writes the record kind, task name, type, time, file name, an optional restore mode line, the
    /// restore path and any failed files. It ends without a footer.
    /// </summary>
    private static void WriteRestoreSuccessEntry(StreamWriter writer, BackupBindingData.BackupLogModel log)
    {
        writer.WriteLine($"{RecordLabel}{ExecutionGuard.aup(249303004)}{RestoreSuccessText}");
        writer.WriteLine($"{TaskNameLabel}{ExecutionGuard.aup(249303004)}{log.TaskInfo?.TaskName ?? UnknownTaskName}");
        // Restore entries build the type line from RestoreTypeLabel and one
        // ExecutionGuard.aup(249306960) piece, not from the FullRestoreText and separator pair
        // used by backup entries.
        writer.WriteLine($"{TaskTypeLabel}{ExecutionGuard.aup(249303004)}{RestoreTypeLabel}{ExecutionGuard.aup(249306960)}{GetBackupTypeText(log.TaskInfo?.TaskType ?? BackupType.System)}");
        writer.WriteLine(string.Format(ExecutionGuard.aup(249306729), OperateTimeLabel, ToLocalDateTime(log.OperateTime)));

        writer.WriteLine($"{FileNameLabel}{ExecutionGuard.aup(249303004)}{log.BackupFileName ?? UnknownTaskName}");

        // Unlike the type line, a null TaskInfo does not count as System here, so the restore mode
        // line is skipped.
        if (log.TaskInfo?.TaskType == BackupType.System)
        {
            // Only RestoreType 0 counts as a full restore. Every other value is reported as
            // partial.
            var 恢复策略 = log.RestoreType == 0 ? FullRestoreText : PartialRestoreText;
            // For example, a System task with RestoreType 0 shows FullRestoreText, and RestoreType
            // 1 shows PartialRestoreText.
            writer.WriteLine($"{RestoreModeLabel}{ExecutionGuard.aup(249303004)}{恢复策略}");
        }

        // A null RestorePath falls back to UnknownTaskName, as the other file fields do.
        writer.WriteLine($"{RestorePathLabel}{ExecutionGuard.aup(249303004)}{log.RestorePath ?? UnknownTaskName}");

        if (log.FailedFilePath_Collection?.Count > 0)
        {
            writer.WriteLine(FailedFilesHeader ?? string.Empty);
            foreach (var file in log.FailedFilePath_Collection)
            {
                writer.WriteLine(string.Format(ExecutionGuard.aup(249306952), file.Key, file.Value));
            }
        }
    }


    /// <summary>
    /// Like the restore-success entry, but without the restore mode and restore path lines. It adds
    /// the failure cause and always ends with FailedFilesFooter.
    /// </summary>
    private static void WriteRestoreFailedEntry(StreamWriter writer, BackupBindingData.BackupLogModel log)
    {
        writer.WriteLine($"{RecordLabel}{ExecutionGuard.aup(249303004)}{RestoreFailedText}");
        writer.WriteLine($"{TaskNameLabel}{ExecutionGuard.aup(249303004)}{log.TaskInfo?.TaskName ?? UnknownTaskName}");
        writer.WriteLine($"{TaskTypeLabel}{ExecutionGuard.aup(249303004)}{RestoreTypeLabel}{ExecutionGuard.aup(249306960)}{GetBackupTypeText(log.TaskInfo?.TaskType ?? BackupType.System)}");
        writer.WriteLine(string.Format(ExecutionGuard.aup(249306729), OperateTimeLabel, ToLocalDateTime(log.OperateTime)));

        writer.WriteLine($"{FileNameLabel}{ExecutionGuard.aup(249303004)}{log.BackupFileName ?? UnknownTaskName}");
        // The failure cause is written even when FailedFilePath_Collection is empty.
        writer.WriteLine($"{FailedCauseLabel}{ExecutionGuard.aup(249303004)}{GetErrorText(log.FailedCause)}");

        if (log.FailedFilePath_Collection?.Count > 0)
        {
            // Failed restores use their own header text, while the footer is shared with failed
            // backups.
            writer.WriteLine(RestoreFailedFilesHeader ?? string.Empty);
            foreach (var file in log.FailedFilePath_Collection)
            {
                writer.WriteLine(string.Format(ExecutionGuard.aup(249306952), file.Key, file.Value));
            }
        }

        writer.WriteLine(FailedFilesFooter ?? string.Empty);
    }


    /// <summary>
    /// Writes no type line and no path. DeleteFooter closes the entry every time.
    /// </summary>
    private static void WriteDeleteSuccessEntry(StreamWriter writer, BackupBindingData.BackupLogModel log)
    {
        writer.WriteLine($"{RecordLabel}{ExecutionGuard.aup(249303004)}{DeleteSuccessText}");
        writer.WriteLine($"{TaskNameLabel}{ExecutionGuard.aup(249303004)}{log.TaskInfo?.TaskName ?? UnknownTaskName}");
        writer.WriteLine(string.Format(ExecutionGuard.aup(249306729), OperateTimeLabel, ToLocalDateTime(log.OperateTime)));
        writer.WriteLine($"{FileNameLabel}{ExecutionGuard.aup(249303004)}{log.BackupFileName ?? UnknownTaskName}");
        writer.WriteLine($"{FileSizeLabel}{ExecutionGuard.aup(249303004)}{FormatFileSize(log.BackupFileSize)}");
        writer.WriteLine(DeleteFooter ?? string.Empty);
    }


    /// <summary>
    /// The shortest entry: record kind, task name, time and failure cause. There is no file field
    /// and no footer.
    /// </summary>
    private static void WriteDeleteFailedEntry(StreamWriter writer, BackupBindingData.BackupLogModel log)
    {
        writer.WriteLine($"{RecordLabel}{ExecutionGuard.aup(249303004)}{DeleteFailedText}");
        writer.WriteLine($"{TaskNameLabel}{ExecutionGuard.aup(249303004)}{log.TaskInfo?.TaskName ?? UnknownTaskName}");
        writer.WriteLine(string.Format(ExecutionGuard.aup(249306729), OperateTimeLabel, ToLocalDateTime(log.OperateTime)));
        writer.WriteLine($"{FailedCauseLabel}{ExecutionGuard.aup(249303004)}{GetErrorText(log.FailedCause)}");
    }


    /// <summary>
    /// Unlike the other helpers, it writes no task name or type line, so a null TaskInfo cannot
    /// affect the output. It writes both the backup file path and the restore path.
    /// </summary>
    private static void WriteUserImportEntry(StreamWriter writer, BackupBindingData.BackupLogModel log)
    {
        writer.WriteLine($"{RecordLabel}{ExecutionGuard.aup(249303004)}{UserImportText}");
        writer.WriteLine(string.Format(ExecutionGuard.aup(249306729), OperateTimeLabel, ToLocalDateTime(log.OperateTime)));
        writer.WriteLine($"{FileNameLabel}{ExecutionGuard.aup(249303004)}{log.BackupFileName ?? UnknownTaskName}");
        writer.WriteLine($"{FilePathLabel}{ExecutionGuard.aup(249303004)}{log.BackupFilePath ?? UnknownTaskName}");
        writer.WriteLine($"{FileSizeLabel}{ExecutionGuard.aup(249303004)}{FormatFileSize(log.BackupFileSize)}");
        writer.WriteLine($"{RestorePathLabel}{ExecutionGuard.aup(249303004)}{log.RestorePath ?? UnknownTaskName}");
    }


    /// <summary>
    /// Writes only the fields common to all entries, so an unlisted status still gives a readable
    /// block.
    /// </summary>
    private static void WriteUnknownEntry(StreamWriter writer, BackupBindingData.BackupLogModel log)
    {
        // The raw ExcuteStatus value is printed so that unlisted statuses can still be identified.
        writer.WriteLine(string.Format(ExecutionGuard.aup(249306935), RecordLabel, UnknownStatusLabel, log.ExcuteStatus));
        // A null TaskInfo gives UnknownTaskName, as in the other helpers.
        writer.WriteLine($"{TaskNameLabel}{ExecutionGuard.aup(249303004)}{log.TaskInfo?.TaskName ?? UnknownTaskName}");
        writer.WriteLine(string.Format(ExecutionGuard.aup(249306729), OperateTimeLabel, ToLocalDateTime(log.OperateTime)));
        writer.WriteLine($"{FileSizeLabel}{ExecutionGuard.aup(249303004)}{FormatFileSize(log.BackupFileSize)}");
    }


    /// <summary>
    /// Maps Files, System and Disk to their labels. Any other value, including an integer cast to
    /// BackupType that is not a named member, gets UnknownTypeText. Callers replace a null TaskInfo
    /// with System before calling, so that case never reaches the default branch.
    /// </summary>
    private static string GetBackupTypeText(BackupType type)
    {
        switch (type)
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
    /// The numeric value of the code is formatted into a lookup key. A null translation becomes
    /// empty text in the interpolated line.
    /// </summary>
    private static string GetErrorText(ErrorCode code)
    {
        // For example, a code with numeric value 12 is passed as the integer 12 into the
        // ExecutionGuard.aup(249326639) format, and the result is the key given to Translate.
        return AppResources.LanguageManager.Translate(string.Format(ExecutionGuard.aup(249326639), (int)code));
    }


    /// <summary>
    /// OperateTime is taken as whole seconds since the Unix epoch in UTC and shown in this
    /// machine's local time zone. For example, 86400 becomes 1970-01-02 00:00 UTC, then shifted by
    /// the local offset. A value outside DateTime's range throws, and the exporter's catch turns
    /// that into a false result.
    /// </summary>
    private static DateTime ToLocalDateTime(long unixTimestamp)
    {
        // Kind Utc makes ToLocalTime convert from UTC. A DateTime with kind Local would be
        // returned unchanged.
        DateTime unixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        // The long is widened to double for AddSeconds. Negative values give times before 1970.
        return unixEpoch.AddSeconds(unixTimestamp).ToLocalTime();
    }


    /// <summary>
    /// Units step by powers of 1024, so the largest unit whose threshold is reached is used. For
    /// example, 1536 gives 1536 / 1024 = 1.5 in the KB branch, and 3221225472 gives 3.0 in the GB
    /// branch. Zero, negative values and NaN fail every comparison and fall to the plain byte
    /// format.
    /// </summary>
    private static string FormatFileSize(double bytes)
    {
        string result;
        // If the fallback in the catch throws as well, that exception leaves the method and
        // reaches the exporter's catch.
        try
        {
            // The thresholds are 1024^4, 1024^3, 1024^2 and 1024, tested from largest to smallest.
            // For example, exactly 1048576 takes the third branch and gives 1.0.
            if (bytes >= 1099511627776)
                result = string.Format(ExecutionGuard.aup(249306915), bytes / 1099511627776.0);
            else if (bytes >= 1073741824)
                result = string.Format(ExecutionGuard.aup(249306899), bytes / 1073741824.0);
            else if (bytes >= 1048576)
                result = string.Format(ExecutionGuard.aup(249306883), bytes / 1048576.0);
            else if (bytes >= 1024)
                result = string.Format(ExecutionGuard.aup(249307123), bytes / 1024.0);
            else
                return string.Format(ExecutionGuard.aup(249307107), bytes);
        }
        catch { return string.Format(ExecutionGuard.aup(249307107), bytes); }

        // The byte branch returns directly. Every larger unit returns through result, with the
        // same effect.
        return result;
    }
}
