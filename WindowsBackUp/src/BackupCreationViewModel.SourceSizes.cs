/*
 * Tracks the files and folders chosen for backup, computes each one's size in the background, and
 * records the results. Each FileBackupSource keeps a version counter, so a size result is applied
 * only if no later start or cancel has happened. SizeCalculationContext2 runs the size computation
 * and hands the finished task to ResultContinuation, which applies it on the UI thread and removes
 * the item from the owner's selectedSources. SizeCalculationContext waits for all size tasks, sums
 * them, and writes the total to the task's unfinished log records. The small matcher classes
 * compare partitions and paths, and BackupContext stores an execution plan under a task id.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using TS.Language;
using TS.MvvmLight;
using TS.MvvmLight.Messaging;
using TS.MvvmLight.Threading;
using WindowsBackUp.Helper;
using WindowsBackUp.Manager;
using WindowsBackUp.Models;
using WindowsBackUp.Models.BackupDataBase;
using WindowsBackUp.Models.Enums;
using WindowsBackUp.Views;

public sealed partial class BackupCreationViewModel : ViewModelBase2
{
    private sealed partial class SizeCalculationContext
    {
        /// <summary>
        ///     汇总备份文件大小并更新未完成的任务日志
        /// </summary>
        internal async Task UpdateTaskLogSizesAsync()
        {
            try
            {
                var closure = new SizeCalculationClosure();
                closure.job = this;

                // If any size task faults or is cancelled, WhenAll throws, and the catch below
                // logs it; no log record is updated in that case.
                long[] fileSizes = await Task.WhenAll(SizeTasks).ConfigureAwait(false);

                closure.fileSizes = fileSizes;
                // LINQ's long Sum is checked, so an overflowing total throws OverflowException and
                // ends up in the same catch.
                closure.totalSize = fileSizes.Sum();
                closure.fileTask = null;

                // 存储到备份文件任务关联表中
                await ExclusiveRunner.RunExclusive(closure.CalculateAsync).ConfigureAwait(false);

                // The method continues only when the exclusive step has set fileTask; fileTask was
                // cleared just above, so a stale value can't let it through.
                if (closure.fileTask == null)
                    return;

                List<BackupTaskLogInfo> task = await BackupDataAccessHelper.Instance.GetTaskLogsAsync(TaskId)
                    .ConfigureAwait(false);

                // Completed log records keep their earlier size; only records not yet completed
                // get the new total.
                foreach (var item in task.Where(a => a.ExcuteStatus == BackupLogType.CreateBackupTask))
                {
                    item.BackupFileSize = closure.totalSize;
                    await BackupDataAccessHelper.Instance.UpdateTaskLogAsync(item).ConfigureAwait(false);
                }

                // 通知备份文件大小变化了
                Messenger.Default.Send<long>(TaskId, MsgType.FileBackupSizeCalculated);
            }
            catch (Exception ex)
            {
                // Failures are only logged, so callers never see an exception from this method.
                AppLogger3.LogWarn(string.Format("批量计算备份文件失败!TaskID:{0} {1} ", TaskId, ex.Message));
            }
        }
    }

    private sealed class ResultContinuation
    {
        public Task<long> calcTask;
        public SizeCalculationContext2 owner;

        internal void ApplyResult()
        {
            // A result that finished after its token was cancelled is discarded, even though the
            // task ran to completion.
            if (calcTask.Status == TaskStatus.RanToCompletion && !owner.cancelToken.IsCancellationRequested)
            {
                owner.item.CompleteCalculation(owner.version, calcTask.Result);
            }
            else if (owner.item.IsCurrentCalculation(owner.version) && owner.item.IsCalculating)
            {
                // This covers faulted or cancelled tasks for the live calculation.
                // CancelCalculation bumps the version, so the removal step below is then skipped
                // for this item.
                owner.item.CancelCalculation();
            }

            // A stale version means a newer calculation owns the item, so this result must leave
            // the shared list alone.
            if (owner.item.IsCurrentCalculation(owner.version))
            {
                lock (owner.owner.sourcesLock)
                {
                    owner.owner.selectedSources.Remove(owner.item);
                }

                owner.owner.UpdateSourceSummary();
            }
        }
    }

    private sealed class MountPointMatcher
    {
        public string targetMountPoint;

        internal bool IsMountPoint(PartitionInfo partition)
        {
            string mountPoint = partition.Mount_point ?? string.Empty;
            // Trailing backslashes and colons are trimmed on both sides, so "C:\", "C:" and "C"
            // all match each other. A null mount point matches only a target that trims to empty.
            return string.Equals(mountPoint.TrimEnd('\\', ':'), targetMountPoint.TrimEnd('\\', ':'),
                StringComparison.OrdinalIgnoreCase);
        }
    }

    private sealed class BackupContext
    {
        public long taskId;
        public BackupCreationViewModel owner;

        internal async Task SavePlanAsync()
        {
            // Nothing is saved if pendingBackupName does not deserialize to a plan.
            TaskExecutePlanInfo plan = SerializableHelper.DerializeJson<TaskExecutePlanInfo>(owner.pendingBackupName);
            if (plan == null)
                return;

            // Any task id stored in the JSON is replaced by this context's taskId.
            plan.TaskId = taskId;
            await BackupDataAccessHelper.Instance.CreateOrUpdateTaskExecutePlanAsync(plan);
        }
    }

    public sealed class FileBackupSource : ViewModelBase
    {
        private CancellationTokenSource cancellationSource;
        private int calculationVersion;
        private bool isCalculating;
        private bool isDetached;

        private string fullPath;
        private string name;
        private bool isFolder;
        private long sizeBytes;
        private string sizeText;
        private string displayPath;
        private Task<long> calculationTask;

        public FileBackupSource(string fullPath)
        {
            // Path.GetFullPath normalizes the path and throws for an empty or malformed one.
            FullPath = Path.GetFullPath(fullPath);
            // This is false both for plain files and for paths that do not exist.
            IsFolder = Directory.Exists(FullPath);

            Name = Path.GetFileName(FullPath.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar));
            // A drive root such as "C:\" trims to "C:", which has no file name part, so the full
            // path is used as the name.
            if (string.IsNullOrWhiteSpace(Name))
            {
                Name = FullPath;
            }

            SizeBytes = 0;
            SizeText = Localizer.Translate("FileSelectionItemSizeCalculating");
            DisplayPath = ShortenPathForDisplay(FullPath);

            // Unsubscribe and MarkDetached pass a new delegate for the same OnLanguageChanged
            // handler to RemoveChangedHandler.
            Localizer.LanguageEvents.AddChangedHandler(new EventHandler<LanguageChangedEventArgs>(OnLanguageChanged));
        }

        public string FullPath
        {
            get => fullPath;
            private set => fullPath = value;
        }

        public string Name
        {
            get => name;
            private set => name = value;
        }

        public bool IsFolder
        {
            get => isFolder;
            private set => isFolder = value;
        }

        /// <summary>
        /// These setters raise no change notification; callers such as BeginCalculation and
        /// CompleteCalculation raise it themselves.
        /// </summary>
        public long SizeBytes
        {
            get => sizeBytes;
            private set => sizeBytes = value;
        }

        public string SizeText
        {
            get => sizeText;
            private set => sizeText = value;
        }

        public string DisplayPath
        {
            get => displayPath;
            private set => displayPath = value;
        }

        private void OnLanguageChanged(object sender, LanguageChangedEventArgs e)
        {
            // When the item is not calculating, SizeText holds a formatted byte count, which does
            // not depend on the language.
            if (IsCalculating)
            {
                SizeText = Localizer.Translate("FileSelectionItemSizeCalculating");
                RaisePropertyChanged(nameof(SizeText));
            }
        }

        internal void Unsubscribe()
        {
            Localizer.LanguageEvents.RemoveChangedHandler(new EventHandler<LanguageChangedEventArgs>(OnLanguageChanged));

            // A detached item keeps its running calculation; only an attached one is cancelled
            // here.
            if (!isDetached)
            {
                CancelCalculation();
            }
        }

        internal Task<long> GetCalculationTask()
        {
            return calculationTask;
        }

        internal void SetCalculationTask(Task<long> task)
        {
            calculationTask = task;
        }

        internal bool IsDetached()
        {
            return isDetached;
        }

        internal void MarkDetached()
        {
            isDetached = true;
            Localizer.LanguageEvents.RemoveChangedHandler(new EventHandler<LanguageChangedEventArgs>(OnLanguageChanged));
        }

        public bool IsCalculating
        {
            get => isCalculating;
            private set
            {
                if (isCalculating != value)
                {
                    isCalculating = value;
                    RaisePropertyChanged(nameof(IsCalculating));
                }
            }
        }

        internal int BeginCalculation(out CancellationToken cancellationToken)
        {
            // Cancelling first bumps the version, so a result from the previous run is already
            // stale. Example: version 3, cancel makes it 4, and this run returns 5, so a late
            // result tagged 3 is rejected.
            CancelCalculation();

            isDetached = false;

            IsFolder = Directory.Exists(FullPath);
            SizeBytes = 0;
            SizeText = Localizer.Translate("FileSelectionItemSizeCalculating");
            IsCalculating = true;

            // The token handed out belongs to this run only; a later cancel or completion disposes
            // this source.
            cancellationSource = new CancellationTokenSource();
            cancellationToken = cancellationSource.Token;
            calculationVersion++;

            RaisePropertyChanged(nameof(IsFolder));
            RaisePropertyChanged(nameof(SizeBytes));
            RaisePropertyChanged(nameof(SizeText));
            return calculationVersion;
        }

        internal bool IsCurrentCalculation(int generation)
        {
            return generation == calculationVersion;
        }

        internal bool CompleteCalculation(int generation, long sizeBytes)
        {
            // Returns false without changing anything if the result is stale or the calculation
            // was already cancelled.
            if (!IsCurrentCalculation(generation) || !IsCalculating)
            {
                return false;
            }

            // A negative size is stored as 0.
            SizeBytes = Math.Max(0, sizeBytes);
            SizeText = FormatByteSize(SizeBytes);
            IsCalculating = false;
            cancellationSource?.Dispose();
            cancellationSource = null;

            RaisePropertyChanged(nameof(SizeBytes));
            RaisePropertyChanged(nameof(SizeText));

            return true;
        }

        internal void CancelCalculation()
        {
            // The version goes up even when nothing is running, so any result still in flight no
            // longer counts as current.
            calculationVersion++;

            if (cancellationSource != null)
            {
                cancellationSource.Cancel();
                cancellationSource.Dispose();
                cancellationSource = null;
            }

            if (IsCalculating)
            {
                IsCalculating = false;
                // After BeginCalculation, SizeBytes is 0, so a cancelled item shows a formatted
                // zero size.
                SizeText = FormatByteSize(SizeBytes);
                RaisePropertyChanged(nameof(SizeText));
            }
        }
    }

    private sealed class SizeCalculationContext2
    {
        public FileBackupSource item;
        public CancellationToken cancelToken;
        public int version;
        public BackupCreationViewModel owner;

        internal long ComputeSize()
        {
            // Uses the token captured when this run began, so cancelling the item stops this
            // computation and no later one.
            return CalculateSizeInBytes(item.FullPath, item.IsFolder, cancelToken);
        }

        internal void OnSizeComputed(Task<long> task)
        {
            var continuation = new ResultContinuation();
            continuation.owner = this;
            continuation.calcTask = task;
            // ApplyResult changes bound properties and the shared list, so it is queued to the UI
            // thread.
            DispatcherHelper.AsyncRunOnUI(new Action(continuation.ApplyResult));
        }
    }

    private sealed class PathMatcher
    {
        public string targetPath;

        internal bool MatchesPath(FileBackupSource item)
        {
            // FullPath is normalized by the constructor, but targetPath is compared as given,
            // apart from letter case.
            return string.Equals(item.FullPath, targetPath, StringComparison.OrdinalIgnoreCase);
        }
    }

    private sealed partial class SizeCalculationClosure
    {
        public BackupFileTaskInfo fileTask;
        public long totalSize;
        public long[] fileSizes;
        public SizeCalculationContext job;
        public Func<FileBackupSource, int, FileEntry> itemFactory;

        internal async Task CalculateAsync()
        {
            var info = await BackupDataAccessHelper.Instance.GetFileTaskInfoAsync(job.TaskId).ConfigureAwait(false);
            if (info == null)
                return;
            itemFactory = itemFactory ?? CreateItem;
            info.TotalItemSize = totalSize;
            info.BackupMsgSendInfo = PageJson.SerializePages(info.BackupMsgSendInfo, job.Sources.Select(itemFactory));
            await BackupDataAccessHelper.Instance.CreateOrUpdateFileTaskInfoAsync(info).ConfigureAwait(false);
            fileTask = info;
        }

        internal FileEntry CreateItem(FileBackupSource source, int index)
        {
            var entry = new FileEntry();

            entry.FullPath = source.FullPath;
            // The index matches the position of the same source's task in SizeTasks, and a
            // negative size becomes 0.
            entry.SetSize(Math.Max(0L, fileSizes[index]));
            entry.IsFolder = source.IsFolder;

            return entry;
        }
    }
}
