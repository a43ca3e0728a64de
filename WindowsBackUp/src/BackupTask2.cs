/*
 * Tracks one backup job's state, progress and result for data-bound views, and raises
 * PropertyChanged for every property a change can affect. The service side drives it in order.
 * TrySetControl records a pause, continue or cancel request. ApplyStatusUpdate maps reported state
 * names onto BackupJobStatus and clears the request once the matching state arrives.
 * UpdateProgress feeds sizes while the job runs, and MarkFinished or MarkCancelled fix the final
 * result. Derived properties such as CanPause, Progress, StateText and ResultText are computed on
 * read, so each mutator raises them by name.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using WindowsBackUp.Views;

public sealed class BackupTask2 : INotifyPropertyChanged
{
    #region 字段
    /// <summary>
    /// Stamped only by RaiseResultChanged; ElapsedText uses it as the end time once the job is no
    /// longer active. Before any result it holds DateTime.MinValue.
    /// </summary>
    private DateTime m_lastRefreshAt;
    /// <summary>
    /// The request awaiting confirmation from the service, or None. While it is set, every Can*
    /// property is false, so TrySetControl refuses a second request.
    /// </summary>
    private ControlAction m_pendingControl;

    private string m_taskId;
    private string m_archivePath;
    private string[] m_sourcePaths;
    private string m_destination;
    private long m_backupTaskId;
    private long m_documentId;
    private bool m_isDrag;
    private bool m_isImported;

    private DateTime m_createdAt;
    private BackupJobStatus m_state;
    private long m_currentSize;
    private long m_totalSize;
    private long m_totalFiles;
    private long m_failedCount;
    private string[] m_failedPaths;
    private int m_errorCode;
    private string m_errorMessage;
    #endregion 字段

    #region 属性
    public string TaskId
    {
        get { return m_taskId; }
        private set { m_taskId = value; }
    }

    public string ArchivePath
    {
        get { return m_archivePath; }
        private set { m_archivePath = value; }
    }

    public string[] SourcePaths
    {
        get { return m_sourcePaths; }
        private set { m_sourcePaths = value; }
    }

    public string Destination
    {
        get { return m_destination; }
        private set { m_destination = value; }
    }

    public long BackupTaskId
    {
        get { return m_backupTaskId; }
        private set { m_backupTaskId = value; }
    }

    public long DocumentId
    {
        get { return m_documentId; }
        private set { m_documentId = value; }
    }

    public bool IsDrag
    {
        get { return m_isDrag; }
        private set { m_isDrag = value; }
    }

    public bool IsImported
    {
        get { return m_isImported; }
        private set { m_isImported = value; }
    }

    /// <summary>
    /// Imported jobs always qualify; others need both ids positive, so BackupTaskId 7 with
    /// DocumentId 0 gives false.
    /// </summary>
    public bool CanWriteBackupLog
    {
        get
        {
            if (IsImported)
            {
                return true;
            }

            return BackupTaskId > 0 && DocumentId > 0;
        }
    }

    public DateTime CreatedAt
    {
        get { return m_createdAt; }
        private set { m_createdAt = value; }
    }

    public BackupJobStatus State
    {
        get { return m_state; }
        private set { m_state = value; }
    }

    public long CurrentSize
    {
        get { return m_currentSize; }
        private set { m_currentSize = value; }
    }

    public long TotalSize
    {
        get { return m_totalSize; }
        private set { m_totalSize = value; }
    }

    public long TotalFiles
    {
        get { return m_totalFiles; }
        private set { m_totalFiles = value; }
    }

    public long FailedCount
    {
        get { return m_failedCount; }
        private set { m_failedCount = value; }
    }

    public string[] FailedPaths
    {
        get { return m_failedPaths; }
        private set { m_failedPaths = value; }
    }

    public int ErrorCode
    {
        get { return m_errorCode; }
        private set { m_errorCode = value; }
    }

    public string ErrorMessage
    {
        get { return m_errorMessage; }
        private set { m_errorMessage = value; }
    }

    public ControlAction PendingControl
    {
        get { return m_pendingControl; }
    }

    public bool IsControlPending
    {
        get { return PendingControl != ControlAction.None; }
    }

    /// <summary>
    /// Succeeded, Cancelled and Failed are final. Leaving this set switches Progress to 1 and
    /// freezes ElapsedText.
    /// </summary>
    public bool IsActive
    {
        get
        {
            return State == BackupJobStatus.Queued
                || State == BackupJobStatus.Running
                || State == BackupJobStatus.Paused
                || State == BackupJobStatus.Stopping;
        }
    }

    public bool WasCancelled
    {
        get { return State == BackupJobStatus.Cancelled; }
    }

    /// <summary>
    /// True only for Failed with at least one recorded path; a Cancelled job with paths gives
    /// false.
    /// </summary>
    public bool HasFailureDetails
    {
        get
        {
            return State == BackupJobStatus.Failed
                && FailedPaths != null
                && FailedPaths.Length > 0;
        }
    }

    /// <summary>
    /// A pending request blocks all three control properties until the service confirms it or it is
    /// cleared.
    /// </summary>
    public bool CanPause
    {
        get { return State == BackupJobStatus.Running && !IsControlPending; }
    }

    public bool CanContinue
    {
        get { return State == BackupJobStatus.Paused && !IsControlPending; }
    }

    public bool CanCancel
    {
        get
        {
            return (State == BackupJobStatus.Queued
                || State == BackupJobStatus.Running
                || State == BackupJobStatus.Paused)
                && !IsControlPending;
        }
    }

    /// <summary>
    /// Finished jobs report 1 whatever the sizes, and an active job with a zero total reports 0.
    /// Otherwise the ratio is capped at 1: 250 of 1000 gives 0.25, and 750 of 500 gives 1.
    /// </summary>
    public double Progress
    {
        get
        {
            if (!IsActive)
            {
                return 1;
            }

            if (TotalSize == 0)
            {
                return 0;
            }

            return Math.Min(1, (double)CurrentSize / (double)TotalSize);
        }
    }

    public int ProgressPercentage
    {
        // Rounds halves away from zero, so Progress 0.125 gives 12.5 and then 13 rather than 12.
        get { return (int)Math.Round(Progress * 100, MidpointRounding.AwayFromZero); }
    }

    public string StateText
    {
        get
        {
            switch (State)
            {
                case BackupJobStatus.Queued:
                    return Localizer.Translate("等待开始");
                case BackupJobStatus.Running:
                    // While Running, a pending request replaces the plain running text, so the
                    // view shows the transition until a confirming state is reported.
                    if (PendingControl == ControlAction.Pause)
                    {
                        return Localizer.Translate("正在暂停");
                    }

                    if (PendingControl == ControlAction.Continue)
                    {
                        return Localizer.Translate("正在继续");
                    }

                    if (PendingControl == ControlAction.Cancel)
                    {
                        return Localizer.Translate("正在停止");
                    }

                    return Localizer.Translate("正在备份");
                case BackupJobStatus.Paused:
                    if (PendingControl == ControlAction.Continue)
                    {
                        return Localizer.Translate("正在继续");
                    }

                    return Localizer.Translate("已暂停");
                case BackupJobStatus.Stopping:
                    return Localizer.Translate("正在停止");
                case BackupJobStatus.Succeeded:
                    return Localizer.Translate("备份完成");
                case BackupJobStatus.Cancelled:
                    return Localizer.Translate("已取消");
                // Any value not listed above falls through to the failure text.
                case BackupJobStatus.Failed:
                default:
                    return Localizer.Translate("备份失败");
            }
        }
    }

    public string ElapsedText
    {
        get
        {
            // Active jobs measure up to now; finished jobs measure up to the moment the final
            // result was applied, so the duration stops growing. A negative span, for instance
            // against the default m_lastRefreshAt, clamps to zero. The result uses TimeSpan's
            // default form, such as 01:02:03 with fractional seconds when present.
            var endedAt = IsActive ? DateTime.UtcNow : m_lastRefreshAt;
            var elapsed = endedAt - CreatedAt;
            if (elapsed < TimeSpan.Zero)
            {
                elapsed = TimeSpan.Zero;
            }

            return string.Format("{0}", elapsed);
        }
    }

    public string ResultText
    {
        get
        {
            // Active jobs show the same text as StateText, including the pending-request wording.
            if (IsActive)
            {
                return StateText;
            }

            if (State == BackupJobStatus.Succeeded)
            {
                return Localizer.Translate("备份完成");
            }

            if (State == BackupJobStatus.Cancelled)
            {
                return Localizer.Translate("已取消");
            }

            // The counts form is used unless both a code and a message are present. TotalFiles 12
            // and FailedCount 3 fill {0} with 12 and {1} with 3.
            if (ErrorCode == 0 || string.IsNullOrWhiteSpace(ErrorMessage))
            {
                return string.Format(Localizer.Translate("{0}个文件，失败{1}个"), TotalFiles, FailedCount);
            }

            return ErrorMessage;
        }
    }

    /// <summary>
    /// A non-blank message wins. Otherwise a nonzero code is put into the translated template, and
    /// with neither the result is empty.
    /// </summary>
    public string ErrorText
    {
        get
        {
            if (!string.IsNullOrWhiteSpace(ErrorMessage))
            {
                return ErrorMessage;
            }

            if (ErrorCode != 0)
            {
                return string.Format(Localizer.Translate("备份失败（{0}）"), ErrorCode);
            }

            return string.Empty;
        }
    }
    #endregion 属性

    #region 事件
    public event PropertyChangedEventHandler PropertyChanged;
    #endregion 事件

    #region 方法
    /// <summary>
    /// Null sourcePaths become an empty array, and FailedPaths starts empty rather than null.
    /// CreatedAt is taken here in UTC, so ElapsedText counts from construction rather than from
    /// when the service starts running.
    /// </summary>
    public BackupTask2(
        string taskId,
        string archivePath,
        IEnumerable<string> sourcePaths,
        string destination,
        long backupTaskId,
        long documentId,
        bool isDrag = false,
        bool isImported = false)
    {
        this.TaskId = taskId;
        this.ArchivePath = archivePath;
        this.SourcePaths = (sourcePaths ?? Enumerable.Empty<string>()).ToArray();
        this.Destination = destination;
        this.BackupTaskId = backupTaskId;
        this.DocumentId = documentId;
        this.IsDrag = isDrag;
        this.IsImported = isImported;
        this.CreatedAt = DateTime.UtcNow;
        this.State = BackupJobStatus.Queued;
        this.FailedPaths = new string[0];
    }

    /// <summary>
    /// Returns false and changes nothing if a request is already pending or the command does not
    /// fit the current state. Continue while Running, for example, fails CanContinue. On success it
    /// stores the request and raises the control-related properties.
    /// </summary>
    internal bool TrySetControl(ControlAction command)
    {
        if (IsControlPending)
        {
            return false;
        }

        if ((command == ControlAction.Pause && !CanPause)
            || (command == ControlAction.Continue && !CanContinue)
            || (command == ControlAction.Cancel && !CanCancel))
        {
            return false;
        }

        m_pendingControl = command;
        RaiseControlChanged();
        return true;
    }

    /// <summary>
    /// Clears only when the stored request matches, so clearing Pause leaves a pending Cancel in
    /// place.
    /// </summary>
    internal void ClearControl(ControlAction command)
    {
        if (m_pendingControl != command)
        {
            return;
        }

        m_pendingControl = ControlAction.None;
        RaiseControlChanged();
    }

    /// <summary>
    /// Reports are ignored once the job is finished and while it is Paused; Queued and Stopping
    /// still accept them. Negative sizes clamp to 0, and a zero total then makes Progress 0.
    /// </summary>
    internal void UpdateProgress(long currentSize, long totalSize)
    {
        if (!IsActive || State == BackupJobStatus.Paused)
        {
            return;
        }

        CurrentSize = Math.Max(0, currentSize);
        TotalSize = Math.Max(0, totalSize);
        RaisePropertyChanged("CurrentSize");
        RaisePropertyChanged("TotalSize");
        RaisePropertyChanged("Progress");
        RaisePropertyChanged("ProgressPercentage");
        RaisePropertyChanged("ElapsedText");
    }

    /// <summary>
    /// The reported name is normalized and compared with lower-case names. Terminal names delegate
    /// to MarkFinished or MarkCancelled, which raise their own notifications.
    /// </summary>
    internal void ApplyStatusUpdate(
        string stateName,
        int errorCode,
        string errorMessage,
        long totalFiles,
        long failedCount,
        IEnumerable<string> failedPaths)
    {
        var normalized = TruthValueHelper.Normalize(stateName);
        if (normalized == "completed")
        {
            MarkFinished(totalFiles, failedCount, failedPaths, errorCode, errorMessage);
            return;
        }

        if (normalized == "failed")
        {
            // A failed report without a code gets -1, so MarkFinished chooses Failed even when no
            // file failed and no paths were given.
            MarkFinished(totalFiles, failedCount, failedPaths, errorCode == 0 ? -1 : errorCode, errorMessage);
            return;
        }

        if (normalized == "cancelled")
        {
            MarkCancelled(totalFiles, failedPaths, errorCode, errorMessage);
            return;
        }

        BackupJobStatus nextState;
        if (normalized == "queued")
        {
            nextState = BackupJobStatus.Queued;
        }
        else if (normalized == "running")
        {
            nextState = BackupJobStatus.Running;
        }
        else if (normalized == "paused")
        {
            nextState = BackupJobStatus.Paused;
        }
        else if (normalized == "stopping")
        {
            nextState = BackupJobStatus.Stopping;
        }
        else
        {
            // An unknown name leaves State and any pending request untouched, and only records the
            // error if one was supplied.
            SetError(errorCode, errorMessage);
            return;
        }

        State = nextState;
        // The request is cleared only when the reported state confirms it. A pending Pause with a
        // "running" report stays pending, so StateText keeps showing the pausing text.
        if ((nextState == BackupJobStatus.Paused
                && m_pendingControl == ControlAction.Pause)
            || (nextState == BackupJobStatus.Running
                && m_pendingControl == ControlAction.Continue)
            || (nextState == BackupJobStatus.Stopping
                && m_pendingControl == ControlAction.Cancel))
        {
            m_pendingControl = ControlAction.None;
            RaisePropertyChanged("PendingControl");
            RaisePropertyChanged("IsControlPending");
        }
        // SetError never erases an earlier error, so a clean report keeps the last code and
        // message.
        SetError(errorCode, errorMessage);
        RaiseStateChanged();
    }

    /// <summary>
    /// Passes a zero count and no message, so FailedCount comes from the distinct paths. State
    /// becomes Failed only if errorCode is nonzero or at least one path was given.
    /// </summary>
    internal void MarkFailed(long totalFiles, IEnumerable<string> failedPaths, int errorCode)
    {
        MarkFinished(totalFiles, 0, failedPaths, errorCode, null);
    }

    internal void MarkFinished(long totalFiles, long failedCount, IEnumerable<string> failedPaths, int errorCode, string errorMessage)
    {
        // A cancelled result stays final; completion or failure reports that arrive afterwards are
        // dropped.
        if (State == BackupJobStatus.Cancelled)
        {
            return;
        }

        TotalFiles = Math.Max(0, totalFiles);
        FailedPaths = NormalizePaths(failedPaths);
        // Takes the larger of the reported count and the distinct path count: reported 2 with 5
        // paths gives 5, and reported 10 with 3 paths gives 10.
        FailedCount = Math.Max(Math.Max(0, failedCount), FailedPaths.Length);
        // The error fields are replaced unless the job is already Failed with a nonzero code and
        // this call carries neither a code nor a message. In that case the earlier error is kept.
        if (errorCode != 0
            || !string.IsNullOrWhiteSpace(errorMessage)
            || State != BackupJobStatus.Failed
            || ErrorCode == 0)
        {
            ErrorCode = errorCode;
            ErrorMessage = errorMessage;
        }

        m_pendingControl = ControlAction.None;
        // Succeeded requires both a zero code and zero failed files; anything else is Failed.
        State = errorCode == 0 && FailedCount == 0 ? BackupJobStatus.Succeeded : BackupJobStatus.Failed;
        RaiseResultChanged();
    }

    /// <summary>
    /// Unlike MarkFinished, this has no state guard and overrides any state, including a finished
    /// one. FailedCount is exactly the distinct path count, and the error fields are replaced even
    /// with 0 or null.
    /// </summary>
    internal void MarkCancelled(
        long totalFiles,
        IEnumerable<string> failedPaths,
        int errorCode,
        string errorMessage)
    {
        TotalFiles = Math.Max(0, totalFiles);
        FailedPaths = NormalizePaths(failedPaths);
        FailedCount = FailedPaths.Length;
        ErrorCode = errorCode;
        ErrorMessage = errorMessage;
        m_pendingControl = ControlAction.None;
        State = BackupJobStatus.Cancelled;
        RaiseResultChanged();
    }

    /// <summary>
    /// ElapsedText is computed from the clock on read, so the shown duration advances only when
    /// this is called repeatedly. Finished jobs are skipped because their value is frozen.
    /// </summary>
    internal void NotifyIfActive()
    {
        if (IsActive)
        {
            RaisePropertyChanged("ElapsedText");
        }
    }

    /// <summary>
    /// Re-raises the three text properties without changing any state, so views re-read them.
    /// </summary>
    internal void NotifyResultChanged()
    {
        RaisePropertyChanged("StateText");
        RaisePropertyChanged("ResultText");
        RaisePropertyChanged("ErrorText");
    }

    /// <summary>
    /// Does nothing when there is neither a code nor a non-blank message, which is why it can never
    /// clear a prior error.
    /// </summary>
    private void SetError(int errorCode, string errorMessage)
    {
        if (errorCode == 0 && string.IsNullOrWhiteSpace(errorMessage))
        {
            return;
        }

        ErrorCode = errorCode;
        ErrorMessage = errorMessage;
        RaisePropertyChanged("ErrorCode");
        RaisePropertyChanged("ErrorMessage");
        RaisePropertyChanged("ErrorText");
        RaisePropertyChanged("ResultText");
    }

    /// <summary>
    /// Null input gives an empty array. Blank entries are dropped and duplicates are removed
    /// case-insensitively, keeping the first occurrence's casing, so "C:\a.txt", "c:\A.TXT" and ""
    /// reduce to one entry.
    /// </summary>
    private static string[] NormalizePaths(IEnumerable<string> paths)
    {
        return (paths ?? Enumerable.Empty<string>())
            .Where(path => !string.IsNullOrWhiteSpace(path))
            .Distinct(StringComparer.OrdinalIgnoreCase)
            .ToArray();
    }

    private void RaiseControlChanged()
    {
        RaisePropertyChanged("PendingControl");
        RaisePropertyChanged("IsControlPending");
        RaisePropertyChanged("CanPause");
        RaisePropertyChanged("CanContinue");
        RaisePropertyChanged("CanCancel");
        RaisePropertyChanged("StateText");
        RaisePropertyChanged("ResultText");
    }

    private void RaiseStateChanged()
    {
        RaisePropertyChanged("State");
        RaisePropertyChanged("IsActive");
        RaisePropertyChanged("WasCancelled");
        RaisePropertyChanged("CanPause");
        RaisePropertyChanged("CanContinue");
        RaisePropertyChanged("CanCancel");
        RaisePropertyChanged("StateText");
        RaisePropertyChanged("ResultText");
        RaisePropertyChanged("Progress");
        RaisePropertyChanged("ProgressPercentage");
        RaisePropertyChanged("ElapsedText");
    }

    /// <summary>
    /// The end time is stamped before anything is raised, so ElapsedText read during these
    /// notifications already uses the final time. It then chains into the state notifications.
    /// </summary>
    private void RaiseResultChanged()
    {
        m_lastRefreshAt = DateTime.UtcNow;
        RaisePropertyChanged("TotalFiles");
        RaisePropertyChanged("FailedPaths");
        RaisePropertyChanged("FailedCount");
        RaisePropertyChanged("ErrorCode");
        RaisePropertyChanged("ErrorMessage");
        RaisePropertyChanged("ErrorText");
        RaisePropertyChanged("HasFailureDetails");
        RaisePropertyChanged("PendingControl");
        RaisePropertyChanged("IsControlPending");
        RaiseStateChanged();
    }

    private void RaisePropertyChanged(string propertyName)
    {
        // The handler is copied first, so a subscriber removed between the null check and the call
        // cannot cause a null invocation.
        var handler = PropertyChanged;
        if (handler != null)
        {
            handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
    #endregion 方法
}
