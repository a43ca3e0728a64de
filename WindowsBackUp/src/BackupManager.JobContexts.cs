/*
 * Holds the helper objects BackupManager uses around its backup jobs. Small matcher classes test
 * partitions, disks and job records against a value they hold. Context classes send start,
 * continue, pause or stop messages through the shared-memory pipe client and then post the outcome
 * to the UI thread. Two resumable state machines handle file jobs. One reads a job record, makes
 * sure its target folder exists, fills the start message and saves the record back. The other
 * stores a job's total size through ExclusiveRunner and only logs a warning if that fails.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using TS.MvvmLight.Threading;
using WindowsBackUp.Helper;
using WindowsBackUp.Manager;
using WindowsBackUp.Models;
using WindowsBackUp.Models.BackupBindingData;
using WindowsBackUp.Models.BackupDataBase;
using WindowsBackUp.Models.Enums;
using WindowsBackUp.Models.PipeMsgModels;
using WindowsBackUp.Views;

public sealed partial class BackupManager : ViewModelBase2
{
    // Hand-expanded async state machine, called by nothing: left out of the build (README).
#if RESIDUE
    private sealed partial class BackupFileSaver
    {
        internal partial struct ExecuteStateMachine : IAsyncStateMachine
        {
            /// <summary>
            /// Resumes at state 0 after the job-record read and at state 1 after the record save;
            /// any other state starts by reading the record for the host's TaskId. Any exception
            /// ends the task faulted, and both exits set state -2.
            /// </summary>
            void IAsyncStateMachine.MoveNext()
            {
                int state = State;
                BackupFileSaver saver = Owner;
                try
                {
                    ConfiguredTaskAwaitable<long>.ConfiguredTaskAwaiter saveAwaiter;
                    if (state == 1)
                    {
                        saveAwaiter = LongAwaiter;
                        LongAwaiter = default(ConfiguredTaskAwaitable<long>.ConfiguredTaskAwaiter);
                        State = -1;
                    }
                    else
                    {
                        ConfiguredTaskAwaitable<BackupFileTaskInfo>.ConfiguredTaskAwaiter infoAwaiter;
                        if (state == 0)
                        {
                            infoAwaiter = FileInfoAwaiter;
                            FileInfoAwaiter = default(ConfiguredTaskAwaitable<BackupFileTaskInfo>.ConfiguredTaskAwaiter);
                            State = -1;
                        }
                        else
                        {
                            // ConfigureAwait(false) means the rest of this method is not
                            // marshalled back to the caller's context.
                            infoAwaiter = BackupDataAccessHelper.Instance.GetFileTaskInfoAsync(saver.Host.TaskId).ConfigureAwait(false).GetAwaiter();
                            if (!infoAwaiter.IsCompleted)
                            {
                                State = 0;
                                FileInfoAwaiter = infoAwaiter;
                                Builder.AwaitUnsafeOnCompleted(ref infoAwaiter, ref this);
                                return;
                            }
                        }

                        AsyncHelper host = saver.Host;
                        host.FileTaskInfo = infoAwaiter.GetResult();
                        // A missing record or a blank TargetDirPath ends the job with an
                        // IOException before any folder or message work is done.
                        if (host.FileTaskInfo == null || string.IsNullOrWhiteSpace(host.FileTaskInfo.TargetDirPath))
                        {
                            throw new IOException(StringResources.eco(1380052467));
                        }
                        // CreateDirectory does nothing for a folder that already exists. The
                        // Exists check then catches a path that still could not be made, and the
                        // error text appends that path.
                        Directory.CreateDirectory(host.FileTaskInfo.TargetDirPath);
                        if (!Directory.Exists(host.FileTaskInfo.TargetDirPath))
                        {
                            throw new IOException(string.Concat(StringResources.eco(1380052374), host.FileTaskInfo.TargetDirPath));
                        }
                        // The trailing true is passed to GetUniqueBackupDirectory as is; the
                        // chosen folder becomes the only entry in the backup path list below.
                        saver.SourcePath = host.Owner.GetUniqueBackupDirectory(host.TaskId, host.TargetPath, host.FileTaskInfo.TargetDirPath, true);

                        // A stored message that deserializes with non-null Data replaces the
                        // host's PipeMessage, so a rerun keeps its earlier fields. Otherwise the
                        // host's existing PipeMessage is used, and it must already carry a Data
                        // object.
                        string storedMessage = host.FileTaskInfo.BackupMsgSendInfo;
                        BaseLibCommunicationSendInfo<FileBackUpPipeMsgSendInfo> storedInfo = storedMessage == null
                            ? null
                            : SerializableHelper.DerializeJson<BaseLibCommunicationSendInfo<FileBackUpPipeMsgSendInfo>>(storedMessage);
                        if (storedInfo?.Data != null)
                        {
                            host.PipeMessage = storedInfo;
                        }
                        // These command fields are set on every run, whatever the stored message
                        // held: request code 4, Start, the backup-and-restore module, and a
                        // payload flag.
                        host.PipeMessage.Request_cmd = 4;
                        host.PipeMessage.Control_cmd = ControlAction2.Start;
                        host.PipeMessage.Module_id = BackupScenario.BackUpAndRestore;
                        host.PipeMessage.Has_data = true;
                        // The saver's DestinationPath goes into Backup_guid and its BackupGuid
                        // into Session_guid.
                        host.PipeMessage.Data.Backup_guid = saver.DestinationPath;
                        host.PipeMessage.Data.Session_guid = saver.BackupGuid;
                        host.PipeMessage.Data.Backup_file_paths = new List<string>() { saver.SourcePath };
                        saver.SendInfo = BackupManager.ConvertToWireInfo(host.PipeMessage);
                        // Data_size is the UTF-8 byte count of the case-named JSON of the wire
                        // payload, not its character count. For example, 10 ASCII characters plus
                        // one 3-byte character gives 13. The size is copied back to PipeMessage so
                        // the saved record agrees with what is sent.
                        saver.SendInfo.Data_size = Encoding.UTF8.GetByteCount(SerializableHelper.SerializeJsonCaseName(saver.SendInfo.Data));
                        host.PipeMessage.Data_size = saver.SendInfo.Data_size;
                        // The new message JSON is merged with the record's previously stored text
                        // by PageJson.ReplacePages before the record is saved.
                        host.FileTaskInfo.BackupMsgSendInfo = PageJson.ReplacePages(SerializableHelper.SerializeJsonCaseName(host.PipeMessage), host.FileTaskInfo.BackupMsgSendInfo);

                        saveAwaiter = BackupDataAccessHelper.Instance.CreateOrUpdateFileTaskInfoAsync(host.FileTaskInfo).ConfigureAwait(false).GetAwaiter();
                        if (!saveAwaiter.IsCompleted)
                        {
                            State = 1;
                            LongAwaiter = saveAwaiter;
                            Builder.AwaitUnsafeOnCompleted(ref saveAwaiter, ref this);
                            return;
                        }
                    }
                    // GetResult raises any save failure into the catch below; the returned count
                    // is not used.
                    saveAwaiter.GetResult();
                }
                catch (Exception ex)
                {
                    State = -2;
                    Builder.SetException(ex);
                    return;
                }
                State = -2;
                Builder.SetResult();
            }

            [System.Diagnostics.DebuggerHidden()]
            void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
            {
                Builder.SetStateMachine(stateMachine);
            }
        }
    }
#endif

    /// <summary>
    /// Matches a triple whose first item equals the partition's Offset and whose second equals its
    /// Total_size; the third item is ignored.
    /// </summary>
    private sealed class PartitionOffsetMatcher
    {
        public BackPartitionInfo Partition;

        internal bool IsSamePartition(Triple<long, long, long> item)
        {
            return item.Item1() == Partition.Offset && item.Item2() == Partition.Total_size;
        }
    }

    private sealed class FindTaskContext
    {
        public string BackupGuid;
        public BackupTaskModel BackupTask;
        public BackupType BackupType;

        internal bool IsCancelledTask(BackupTaskModel task)
        {
            // The guid comparison ignores case, and only tasks in the Cancelled state pass.
            return string.Equals(task.Backup_Guid, BackupGuid, StringComparison.OrdinalIgnoreCase)
                && task.BackupTaskExcuteType == TaskStatus2.Cancelled;
        }

        internal bool IsTypeRunning(BackupTaskModel task)
        {
            // The held BackupTask is excluded by reference, so a task never counts as another
            // running job of its own type. A null complete info or inner task never matches the
            // type.
            if (!ReferenceEquals(task, BackupTask) && task.BackupTaskCompleteInfo?.Task?.TaskType == BackupType)
            {
                return task.BackupTaskExcuteType == TaskStatus2.Running;
            }
            return false;
        }
    }

    private sealed class FileTaskUpdater
    {
        public long FileTaskId;
        public long TotalSize;

        internal async Task RunAsync()
        {
            // A missing record is left alone rather than created; otherwise only TotalItemSize
            // changes before the save.
            BackupFileTaskInfo info = await BackupDataAccessHelper.Instance.GetFileTaskInfoAsync(FileTaskId).ConfigureAwait(false);
            if (info == null)
            {
                return;
            }
            info.TotalItemSize = TotalSize;
            await BackupDataAccessHelper.Instance.CreateOrUpdateFileTaskInfoAsync(info).ConfigureAwait(false);
        }
    }

    private sealed class ResumeNotifier
    {
        public bool Success;
        public ContinueRunContext Owner;

        internal void ResumeTask()
        {
            // Reports the send result to the manager three Owner links up as a Continue action on
            // the held task.
            Owner.Owner.Owner.SetPauseResumeState(Owner.Owner.Task, ControlAction2.Continue, Success);
        }
    }

    private sealed class PathLookupContext
    {
        public long TaskId;
        public Func<KeyValuePair<long, string>, bool> Filter;

        internal bool IsOtherTask(KeyValuePair<long, string> entry)
        {
            // True for every entry except the one keyed by TaskId, so a search can skip the task's
            // own entry.
            return entry.Key != TaskId;
        }
    }

    private sealed class DiskPartitionMatcher
    {
        public BackPartitionInfo Partition;

        internal bool MatchesDiskPartition(PartitionInfo partition)
        {
            // Same offset-and-size test as the other partition matchers, applied to a live
            // PartitionInfo's Disk_offset and Total_size.
            return partition.Disk_offset == Partition.Offset && partition.Total_size == Partition.Total_size;
        }
    }

    private sealed class BackupOperationContext
    {
        public BaseLibCommunicationSendInfo<BackupConfig> Message;
        public long TaskId;
        public BackupManager Owner;
        public ControlAction2 Command;

        /// <summary>
        /// Sends Message through the pipe client and always posts the outcome to the UI from the
        /// finally block, even when the send throws. A false result leaves a fixed failure text in
        /// call.Message. An exception puts its own text there and logs it with TaskId. The send
        /// result is stored in the call's IsForced field.
        /// </summary>
        internal void SendMessage()
        {
            DeferredBackupCall call = new DeferredBackupCall();
            call.Context = this;
            // These defaults make an exception thrown by the send report as a failure with the
            // exception's text.
            call.IsForced = false;
            call.Message = null;
            try
            {
                call.IsForced = SharedMemoryPipeClient.GetInstance().SendSucceeded<BackupConfig>(Message);
                if (!call.IsForced)
                {
                    call.Message = StringResources.eco(1380052344);
                }
            }
            catch (Exception ex)
            {
                call.Message = ex.Message;
                AppLogger3.LogError(string.Format(StringResources.eco(1380052253), TaskId, ex.Message));
            }
            finally
            {
                DispatcherHelper.AsyncRunOnUI(new Action(call.Invoke));
            }
        }
    }

    private sealed class FailedTaskMatcher
    {
        public DiskBackUpPipeFailReceiveInfo FailInfo;
        public BackupManager Owner;

        internal bool MatchesFailGuid(BackupTaskModel task)
        {
            // Uses plain ==, so unlike IsCancelledTask this guid comparison is case-sensitive.
            return task.Backup_Guid == FailInfo.Backup_guid;
        }
    }

    /// <summary>
    /// Stores a file job's total size. On first entry it builds a FileTaskUpdater from TaskId and
    /// Size and runs it through ExclusiveRunner.RunExclusive; state 0 resumes after that wait.
    /// Update failures are only logged as warnings, so the returned task completes normally even
    /// when the save fails.
    /// </summary>
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
    private struct BackupTaskStateMachine : IAsyncStateMachine
    {
        public int State;
        public AsyncTaskMethodBuilder Builder;
        public long TaskId;
        public long Size;
        private FileTaskUpdater Owner;
        private ConfiguredTaskAwaitable.ConfiguredTaskAwaiter awaiter;

        void IAsyncStateMachine.MoveNext()
        {
            int state = State;
            try
            {
                // The updater is built only on first entry; on resumption the stored one is
                // reused, and the warning log needs its FileTaskId.
                if (state != 0)
                {
                    Owner = new FileTaskUpdater();
                    Owner.FileTaskId = TaskId;
                    Owner.TotalSize = Size;
                }
                try
                {
                    ConfiguredTaskAwaitable.ConfiguredTaskAwaiter runAwaiter;
                    if (state != 0)
                    {
                        runAwaiter = ExclusiveRunner.RunExclusive(new Func<Task>(Owner.RunAsync)).ConfigureAwait(false).GetAwaiter();
                        if (!runAwaiter.IsCompleted)
                        {
                            State = 0;
                            awaiter = runAwaiter;
                            Builder.AwaitUnsafeOnCompleted(ref runAwaiter, ref this);
                            return;
                        }
                    }
                    else
                    {
                        runAwaiter = awaiter;
                        awaiter = default(ConfiguredTaskAwaitable.ConfiguredTaskAwaiter);
                        State = -1;
                    }
                    runAwaiter.GetResult();
                }
                catch (Exception ex)
                {
                    AppLogger3.LogWarn(string.Format(StringResources.eco(1380052787), Owner.FileTaskId, ex.Message));
                }
            }
            catch (Exception ex)
            {
                State = -2;
                Builder.SetException(ex);
                return;
            }
            State = -2;
            Builder.SetResult();
        }

        [System.Diagnostics.DebuggerHidden()]
        void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
        {
            Builder.SetStateMachine(stateMachine);
        }
    }

    private sealed class PauseNotifier
    {
        public bool Success;
        public PauseRunContext Owner;

        internal void NotifyPaused()
        {
            // Reports the send result as a Paused action for the held task through the holder's
            // LockState.
            Owner.Holder.LockState.SetPauseResumeState(Owner.Holder.Task, ControlAction2.Paused, Success);
        }
    }

    private sealed class AsyncHelper
    {
        public BackupFileTaskInfo FileTaskInfo;
        public long TaskId;
        public BackupManager Owner;
        public string TargetPath;
        public BaseLibCommunicationSendInfo<FileBackUpPipeMsgSendInfo> PipeMessage;
        public bool Incremental;
        public TaskStatus2 TaskMode;
        public bool Force;
        public string Note;
        public bool Overwrite;
        public long Offset;

        internal void Execute()
        {
            // Forwards every job argument, including the FileTaskInfo the saver loaded, to
            // HandleBackupCompletion.
            Owner.HandleBackupCompletion(TaskId, Incremental, TaskMode, Force, Note, Overwrite, Offset, FileTaskInfo);
        }
    }

    private sealed class RawPartitionMatcher
    {
        public BackPartitionInfo Partition;

        internal bool MatchesRawPartition(Pair<long, long> item)
        {
            // Compares the pair's First() value to Offset and its Second() value to Total_size.
            return item.First() == Partition.Offset && item.Second() == Partition.Total_size;
        }
    }

    private sealed class ProgressNotifier
    {
        public bool Success;
        public string Message;
        public BackupStopper Owner;

        internal void NotifyProgress()
        {
            // Passes the stop result, its message text and the stopper's CancelToken to
            // ReleaseTaskAfterStop for the task held two contexts up.
            Owner.Context.Context.Owner.ReleaseTaskAfterStop(Owner.Context.Context.Task, Owner.CancelToken, Success, Message);
        }
    }

    private sealed class DiskPartSaver
    {
        public BackupTaskModel Task;
        public FailedTaskMatcher Owner;

        /// <summary>
        /// Looks up the disk list kept for this task's id in the manager's diskInfoByTaskId and
        /// writes it as JSON to the task's disk-part data. Nothing is written when there is no
        /// entry or when CollectionHelpers.HasItems returns false for the list.
        /// Task.BackupTaskCompleteInfo.Task must be non-null.
        /// </summary>
        internal async System.Threading.Tasks.Task SaveDiskPartsAsync()
        {
            List<BackupContentDiskInfo> diskParts = null;
            if (Owner.Owner.diskInfoByTaskId.ContainsKey(Task.BackupTaskCompleteInfo.Task.TaskId))
            {
                Owner.Owner.diskInfoByTaskId.TryGetValue(Task.BackupTaskCompleteInfo.Task.TaskId, out diskParts);
            }
            if (diskParts != null && CollectionHelpers.HasItems<BackupContentDiskInfo>(diskParts))
            {
                await BackupDataAccessHelper.Instance.UpdateTaskDiskPartDataAsync(SerializableHelper.SerializeJson(diskParts), Task.BackupTaskCompleteInfo.Task.TaskId);
            }
        }
    }

    private sealed class ContinueRunContext
    {
        public BaseLibCommunicationSendInfo<StopMessage> StopMessage;
        public ContinueContext Owner;

        internal void SendStop()
        {
            // Holds the manager's syncLock through the whole wait and send, polling every 100 ms
            // until neither isCancelRequested nor isRefreshing is set. It then sets
            // isCancelRequested itself, which is not cleared here, so any later caller waits until
            // the flag is cleared.
            lock (Owner.Owner.syncLock)
            {
                ResumeNotifier notifier = new ResumeNotifier();
                notifier.Owner = this;
                while (Owner.Owner.isCancelRequested || Owner.Owner.isRefreshing)
                {
                    Thread.Sleep(100);
                }
                Owner.Owner.isCancelRequested = true;
                notifier.Success = SharedMemoryPipeClient.GetInstance().SendSucceeded<StopMessage>(StopMessage);
                // The UI call is only queued while the lock is held; ResumeTask runs later on the
                // UI thread.
                DispatcherHelper.AsyncRunOnUI(new Action(notifier.ResumeTask));
            }
        }
    }

    private sealed class CompletionContext
    {
        public long TaskId;

        internal bool MatchesTaskId(BackupTaskModel task)
        {
            // A null complete info or inner task never matches, because null does not equal a
            // long.
            return task.BackupTaskCompleteInfo?.Task?.TaskId == TaskId;
        }
    }

    private sealed class DiskMatchContext
    {
        public BackDiskInfo BackupDisk;

        internal bool MatchesDisk(DiskInfo disk)
        {
            // Matches a live disk whose Device_id equals the backed-up disk's Disk_path, with
            // exact string equality.
            return disk.Device_id == BackupDisk.Disk_path;
        }
    }

    private sealed class DiskFailContext
    {
        public BackupType BackupType;

        internal bool IsRunningOfType(BackupTaskModel task)
        {
            // Both conditions must hold: same task type and the Running state; null task data
            // never matches.
            return task.BackupTaskCompleteInfo?.Task?.TaskType == BackupType
                && task.BackupTaskExcuteType == TaskStatus2.Running;
        }
    }
}
