/*
 * Builds a disk restore request, sends it to the background service and applies the service's
 * reply to the owning RestoreViewModel. DiskRestoreSender compares the disks currently reported by
 * PipeClient against the restore targets in RestoreInfo. For each target whose Init_disk_type is
 * NONE, it records the offsets of partitions to delete. It then serializes RestoreInfo, resets the
 * owner's progress and timing, sends the request and starts the timeout check.
 * RestoreResponseHandler runs on the UI thread and maps the reply's error code to the owner's
 * progress, state, error code and restore history log. The small matcher classes each hold one
 * captured value so that their method can be passed to LINQ as a predicate, and PredicateCache
 * keeps lazily created static delegates shared by all calls.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using TS.MvvmLight.Messaging;
using TS.MvvmLight.Threading;
using WindowsBackUp;
using WindowsBackUp.Helper;
using WindowsBackUp.Manager;
using WindowsBackUp.Models;
using WindowsBackUp.Models.BackupBindingData;
using WindowsBackUp.Models.BackupDataBase;
using WindowsBackUp.Models.Enums;
using WindowsBackUp.Models.PipeMsgModels;
using WindowsBackUp.Views;

public sealed partial class RestoreViewModel
{
    private sealed partial class DiskRestoreSender
    {
        /// <summary>
        /// Sets the delete list on matching RestoreInfo.Disk_infos entries, then sends the whole
        /// RestoreInfo in one request; it returns nothing, and the reply arrives later through
        /// RestoreResponseHandler.
        /// </summary>
        internal void SendRestoreRequest()
        {
            // The owner's disk collection is filtered once through a delegate cached in a static
            // field, so later calls reuse the same delegate instance.
            List<DiskInfo> source = this.Owner.DiskPartInfoItemCollection.Where<DiskInfo>(PredicateCache.DiskFilterTen ?? (PredicateCache.DiskFilterTen = PredicateCache.Instance.MatchesDiskFilterTen)).ToList<DiskInfo>();
            List<DiskInfo> enumerable;
            // A fresh disk list comes from PipeClient; when it returns null, enumerable stays
            // null instead of becoming an empty list.
            List<DiskInfo> diskInfos = PipeClient.GetInstance().CloneDisks();
            if (diskInfos == null)
            { 
                enumerable = null;
            }
            else
            {
                IEnumerable<DiskInfo> ie = diskInfos.Where<DiskInfo>(PredicateCache.DiskFilterEleven ?? (PredicateCache.DiskFilterEleven = PredicateCache.Instance.MatchesDiskFilterEleven));
                enumerable = ie == null? null : ie.ToList<DiskInfo>();
            }
            List<DiskInfo> list2 = enumerable ?? new List<DiskInfo>();
            using (List<DiskInfo>.Enumerator enumerator = list2.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    // A new matcher per disk fixes the Device_id that both the restore-entry
                    // lookup and the owner-disk lookup compare against.
                    DiskDeviceMatcher matcher = new DiskDeviceMatcher();
                    matcher.Disk = enumerator.Current;
                    // Only disks named as a restore target by Target_disk_path take part; every
                    // other disk from the service is skipped.
                    RestoreDiskInfo temp = this.RestoreInfo.Disk_infos.FirstOrDefault<RestoreDiskInfo>(matcher.MatchesRestoreTarget);
                    if (temp == null)
                    {
                        continue;
                    }
                    // Disks with any other Init_disk_type keep whatever Target_del_part_offsets
                    // they already had; only NONE gets a freshly computed list.
                    if (temp.Init_disk_type == InitDiskTableState.NONE)
                    {
                        List<long> list3 = new List<long>();
                        // The same device is looked up in the owner's filtered collection, whose
                        // partitions are the candidates for deletion.
                        DiskInfo info2 = source.FirstOrDefault<DiskInfo>(matcher.MatchesDevice);
                        if (info2 != null)
                        {
                            // The candidates are narrowed by a second cached predicate before each
                            // one is checked against the service's view of the disk.
                            using (List<PartitionInfo>.Enumerator enumerator2 = info2.Partitions.Where<PartitionInfo>(PredicateCache.PartitionFilterTwenty ?? (PredicateCache.PartitionFilterTwenty = PredicateCache.Instance.MatchesPartitionFilterTwenty)).ToList<PartitionInfo>().GetEnumerator())
                            {
                                while (enumerator2.MoveNext())
                                {
                                    PartitionOffsetSizeMatcher partitionMatcher = new PartitionOffsetSizeMatcher();
                                    partitionMatcher.Partition = enumerator2.Current;
                                    // A candidate counts only if the service disk has a partition
                                    // with the same Disk_offset and Total_size that is not
                                    // Unallocated. For example, a candidate at offset 1048576 with
                                    // size 524288000 matches a service partition with exactly
                                    // those two values and adds 1048576.
                                    PartitionInfo backupDisk = matcher.Disk.Partitions.FirstOrDefault<PartitionInfo>(partitionMatcher.MatchesPartition);
                                    if (backupDisk != null)
                                    {
                                        // The offset stored is the one from the service's
                                        // partition, which equals the candidate's offset because
                                        // the match requires it.
                                        list3.Add(backupDisk.Disk_offset);
                                    }
                                }
                            }
                        }
                        // This is assigned even when nothing matched or the device was missing
                        // from the owner collection, so an empty list replaces any earlier value.
                        temp.Target_del_part_offsets = list3;
                    }
                }
            }
            // The JSON string is used only to measure Data_size with Encoding.Default; the request
            // itself carries the RestoreInfo object in Data.
            string pipeData = SerializableHelper.SerializeJsonCaseName(this.RestoreInfo);
            BaseLibCommunicationSendInfo<DiskRestorePipeMsgSendInfo> sendInfo = new BaseLibCommunicationSendInfo<DiskRestorePipeMsgSendInfo>
            {
                Request_cmd = 3,
                Control_cmd = ControlCommand.Start,
                Module_id = BackupScenario.BackUpAndRestore,
                Has_data = true,
                Data_size = Encoding.Default.GetByteCount(pipeData),
                Data = this.RestoreInfo
            };
            // Owner state is reset before sending, so a reply or progress update that arrives
            // quickly starts from zero progress and a fresh start time.
            this.Owner.isImportPending = true;
            this.Owner.restoreStartTime = DateTime.UtcNow;
            this.Owner.ConsumedTime = TimeSpan.Zero;
            this.Owner.RestoreProgressValue = 0.0;
            this.Owner.Logger.Info(RestoreSystemResource.PipeMsgSend1);
            SharedMemoryPipeClient.GetInstance().SendSucceeded<DiskRestorePipeMsgSendInfo>(sendInfo);
            // The timeout watch starts only after the send call, with a fixed value passed to the
            // owner's check.
            this.Owner.OnEnter(0x4e20);
        }
    }

    /// <summary>
    /// Captures the owner and a value so that a parameterless Invoke can later call UpdateDisk with
    /// that stored value.
    /// </summary>
    private sealed class DeferredCallInvoker
    {
        public RestoreViewModel Owner;
        public long Value;

        internal void Invoke()
        {
            this.Owner.UpdateDisk(this.Value);
        }
    }

    private sealed class PreviewPartitionContext
    {
        public PreviewPartitionInfoItem PreviewPartition;

        /// <summary>
        /// All five fields must agree: Disk_offset with Part_offset, Total_size with Part_size,
        /// System_type with Filesys_type, and the origin and partition types. Two partitions at the
        /// same offset and size but with different file systems do not match.
        /// </summary>
        internal bool Matches(PartitionInfo a)
        {
            if (a.Disk_offset != this.PreviewPartition.Part_offset || a.Total_size != this.PreviewPartition.Part_size)
            {
                return false;
            }
            if (a.System_type == this.PreviewPartition.Filesys_type && a.Origin_partition_type == this.PreviewPartition.Origin_partition_type)
            {
                return a.Partition_type == this.PreviewPartition.Partition_type;
            }
            return false;
        }
    }

    private sealed class DiskContainsPartitionMatcher
    {
        public PartitionInfo Partition;

        /// <summary>
        /// Relies on the Contains of the disk's Partitions collection and on PartitionInfo's
        /// equality to find the captured partition.
        /// </summary>
        internal bool ContainsPartition(DiskInfo a)
        {
            return a.Partitions.Contains(this.Partition);
        }
    }

    private sealed class PartitionOffsetSizeMatcher
    {
        public PartitionInfo Partition;

        /// <summary>
        /// Only the candidate's Partition_type is checked against Unallocated; the captured
        /// partition's own type is not compared.
        /// </summary>
        internal bool MatchesPartition(PartitionInfo a)
        {
            if (a.Disk_offset != this.Partition.Disk_offset || a.Total_size != this.Partition.Total_size)
            {
                return false;
            }
            return a.Partition_type != PartitionType.Unallocated;
        }
    }

    private sealed class OriginPartitionMatcher
    {
        public PartitionInfo Partition;

        /// <summary>
        /// Unlike the offset and size matcher, this one also requires the same
        /// Origin_partition_type and accepts Unallocated entries.
        /// </summary>
        internal bool MatchesOriginType(PartitionInfo a)
        {
            if (a.Disk_offset != this.Partition.Disk_offset || a.Total_size != this.Partition.Total_size)
            {
                return false;
            }
            return a.Origin_partition_type == this.Partition.Origin_partition_type;
        }
    }

    private sealed class SuccessArchiveIdMatcher
    {
        public long ArchiveId;

        /// <summary>
        /// Selects success documents by Archive_Id alone.
        /// </summary>
        internal bool MatchesArchive(SuccessDocument a)
        {
            return a.Archive_Id == this.ArchiveId;
        }
    }

    private sealed class DiskPartitionItemReferenceMatcher
    {
        public DiskPartitionManagerItem Item;

        /// <summary>
        /// Uses reference identity, so a different item with equal contents does not match.
        /// </summary>
        internal bool IsSameItem(DiskPartitionManagerItem a)
        {
            return object.ReferenceEquals(a, this.Item);
        }
    }

    /// <summary>
    /// Holds one reply together with its owner so the handling can be queued as a parameterless
    /// delegate.
    /// </summary>
    private sealed class RestoreResponseHandler
    {
        public RestoreViewModel Owner;
        public BaseLibCommunicationInfo<string> Response;
        /// <summary>
        /// Caches the HandleResponse delegate so repeated scheduling reuses one instance.
        /// </summary>
        public Action PendingAction;

        internal void ScheduleOnUi()
        {
            Action handler = this.PendingAction;
            if (handler == null)
            {
                handler = this.PendingAction = new Action(this.HandleResponse);
            }
            // Hands the handler to DispatcherHelper.SyncRunOnUI, so owner properties bound to the
            // view are changed through the UI dispatcher.
            DispatcherHelper.SyncRunOnUI(handler);
        }

        internal void HandleResponse()
        {
            BaseLibCommunicationInfo<string> message = this.Response;
            try
            {
                // The UpdateDisk message is sent before the reply is inspected, so disks are
                // refreshed after every outcome, including failures.
                Messenger.Default.Send<MsgType>(MsgType.UpdateDisk, MsgType.UpdateDisk);
                this.Owner.Logger.Info($"已发送{MsgType.UpdateDisk}消息");
                // A null reply is treated exactly like a successful one: full progress, Success
                // state and a success log entry.
                if (message == null)
                {
                    this.Owner.Logger.Info("message == null");
                    this.Owner.RestoreProgressValue = 1.0;
                    this.Owner.RestoreViewProcessStateType = RestoreViewProcessType.DiskPartRestoreProcessSuccess;
                    // Restores started by import never write to the restore history, whatever the
                    // outcome.
                    if (this.Owner.invokeType != SystemRestoreInvokeType.ImportInvoke)
                    {
                        BackupLogManager.Instance.AddRestoreBackupSuccessLogAsync(this.Owner.restoreTotalBytes, this.Owner.selectSuccessDocumentsId, 1, this.Owner.pendingBackUpName, RestoreSystemResource.PreviewListRestoreSuccess, this.Owner.backUpFilePath, new List<string>()).ConfigureAwait(false);
                    }
                }
                else
                {
                    this.Owner.Logger.Info($"message_errorCode: {message.Error_code}");
                    // NONE is success; Stop and every other code follow the branches below.
                    if (message.Error_code == ErrorCode.NONE)
                    {
                        if (!string.IsNullOrEmpty(message.Data))
                        {
                            JsonSerializerSettings settings2 = new JsonSerializerSettings
                            {
                                NullValueHandling = NullValueHandling.Ignore
                            };
                            JsonConvert.DeserializeObject<DiskBackUpPipeFailReceiveInfo>(message.Data, settings2);
                        }
                        // Progress is set to 1.0 before the state changes to Success, so anything
                        // reacting to the state sees a full bar.
                        this.Owner.RestoreProgressValue = 1.0;
                        this.Owner.RestoreViewProcessStateType = RestoreViewProcessType.DiskPartRestoreProcessSuccess;
                        if (this.Owner.invokeType != SystemRestoreInvokeType.ImportInvoke)
                        {
                            BackupLogManager.Instance.AddRestoreBackupSuccessLogAsync(this.Owner.restoreTotalBytes, this.Owner.selectSuccessDocumentsId, 1, this.Owner.pendingBackUpName, RestoreSystemResource.PreviewListRestoreSuccess, this.Owner.backUpFilePath, new List<string>()).ConfigureAwait(false);
                        }
                    }
                    else if (message.Error_code == ErrorCode.Stop)
                    {
                        if (!string.IsNullOrEmpty(message.Data))
                        {
                            JsonSerializerSettings settings3 = new JsonSerializerSettings
                            {
                                NullValueHandling = NullValueHandling.Ignore
                            };
                            JsonConvert.DeserializeObject<DiskBackUpPipeFailReceiveInfo>(message.Data, settings3);
                        }
                        // A stopped restore sets the error code Stop and the Failed state and writes
                        // no history entry, unlike success and failure.
                        this.Owner.RestoreErrorCode = ErrorCode.Stop;
                        this.Owner.RestoreViewProcessStateType = RestoreViewProcessType.DiskPartRestoreProcessFailed;
                    }
                    else
                    {
                        DiskBackUpPipeFailReceiveInfo info3 = new DiskBackUpPipeFailReceiveInfo();
                        // An empty Data yields a default object, so the letter and offset in the
                        // log come from that object's defaults.
                        DiskBackUpPipeFailReceiveInfo info4 = string.IsNullOrEmpty(message.Data) ? info3 : JsonConvert.DeserializeObject<DiskBackUpPipeFailReceiveInfo>(message.Data, new JsonSerializerSettings
                        {
                            NullValueHandling = NullValueHandling.Ignore
                        });
                        List<string> failPartitionInfo = new List<string>();
                        // The failed partition is logged as letter, dash and offset; for example,
                        // letter D at offset 1048576 gives "D-1048576".
                        failPartitionInfo.Add(info4.Failed_part_letter + ("-") + $"{info4.Failed_part_offset}");
                        // The error code is stored before the state changes to Failed, and the
                        // failed-log call reads it back from the owner.
                        this.Owner.RestoreErrorCode = message.Error_code;
                        this.Owner.RestoreViewProcessStateType = RestoreViewProcessType.DiskPartRestoreProcessFailed;
                        if (this.Owner.invokeType != SystemRestoreInvokeType.ImportInvoke)
                        {
                            BackupLogManager.Instance.AddRestoreBackupFailedLogAsync(this.Owner.restoreTotalBytes, this.Owner.selectSuccessDocumentsId, 1, this.Owner.pendingBackUpName, this.Owner.backUpFilePath, this.Owner.RestoreErrorCode, failPartitionInfo).ConfigureAwait(false);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception, such as a JSON parse error or one thrown while starting a log
                // call, ends in the Failed state with Failed_Unkonow and is logged.
                this.Owner.RestoreErrorCode = ErrorCode.Failed_Unkonow;
                this.Owner.RestoreViewProcessStateType = RestoreViewProcessType.DiskPartRestoreProcessFailed;
                this.Owner.Logger.Error(ex, ex.Message);
            }
        }
    }

    private sealed class MountPointMatcher
    {
        public string MountPoint;
        public Func<PartitionInfo, bool> PartitionPredicate;

        /// <summary>
        /// True when any partition of the disk has the captured mount point; the inner predicate is
        /// built on first use and kept for later disks.
        /// </summary>
        internal bool HasMountPoint(DiskInfo a)
        {
            Func<PartitionInfo, bool> predicate = this.PartitionPredicate;
            if (predicate == null)
            {
                predicate = this.PartitionPredicate = new Func<PartitionInfo, bool>(this.MountPointEquals);
            }
            return a.Partitions.Any<PartitionInfo>(predicate);
        }

        internal bool MountPointEquals(PartitionInfo a)
        {
            // The comparison ignores case, so "C:\" and "c:\" are equal.
            return a.Mount_point.Equals(this.MountPoint, StringComparison.OrdinalIgnoreCase);
        }
    }

    private sealed class PreviewItemContext
    {
        public PreviewPartitionInfoItem PreviewItem;

        /// <summary>
        /// Applies the same five-field rule as PreviewPartitionContext: offset, size, file system,
        /// origin type and partition type must all agree.
        /// </summary>
        internal bool MatchesPreviewItem(PartitionInfo a)
        {
            if (a.Disk_offset != this.PreviewItem.Part_offset || a.Total_size != this.PreviewItem.Part_size)
            {
                return false;
            }
            if (a.System_type == this.PreviewItem.Filesys_type && a.Origin_partition_type == this.PreviewItem.Origin_partition_type)
            {
                return a.Partition_type == this.PreviewItem.Partition_type;
            }
            return false;
        }
    }

    private sealed class DiskPartitionItemIdentityMatcher
    {
        public DiskPartitionManagerItem Item;

        /// <summary>
        /// Uses reference identity, like DiskPartitionItemReferenceMatcher.
        /// </summary>
        internal bool IsSameItem(DiskPartitionManagerItem a)
        {
            return object.ReferenceEquals(a, this.Item);
        }
    }

    private sealed class DiskDeviceMatcher
    {
        public DiskInfo Disk;

        /// <summary>
        /// A restore entry targets this disk when its Target_disk_path equals the disk's Device_id,
        /// compared as ordinal strings.
        /// </summary>
        internal bool MatchesRestoreTarget(RestoreDiskInfo a)
        {
            return a.Target_disk_path == this.Disk.Device_id;
        }

        /// <summary>
        /// Matches another DiskInfo for the same device, even when the two objects come from
        /// different disk lists.
        /// </summary>
        internal bool MatchesDevice(DiskInfo a)
        {
            return a.Device_id == this.Disk.Device_id;
        }
    }

    [Serializable]
    private sealed partial class PredicateCache
    {
        /// <summary>
        /// Each static field starts null and is filled the first time a query uses it with the ??=
        /// pattern, from a method on Instance. The delegate is then shared by every
        /// RestoreViewModel in the process.
        /// </summary>
        public static Func<SuccessDocument, bool> SuccessDocumentFilter;
        public static Func<DiskInfo, bool> DiskFilter;
        public static Func<PartitionInfo, bool> PartitionFilter;
        public static Func<PartitionInfo, long> PartitionOffsetSelector;
        public static Func<PreviewPartitionInfoItem, bool> PreviewItemFilter;
        public static Func<PreviewPartitionInfoItem, bool> PreviewItemFilterTwo;
        public static Func<PreviewPartitionInfoItem, bool> PreviewItemFilterThree;
        public static Func<PreviewPartitionInfoItem, bool> PreviewItemFilterFour;
        public static Func<PartitionInfo, bool> PartitionFilterTwo;
        public static Func<PartitionInfo, bool> PartitionFilterThree;
        public static Func<DiskInfo, bool> DiskFilterTwo;
        public static Func<DiskInfo, bool> DiskFilterThree;
        public static Func<PartitionItem, bool> PartitionCandidateFilter;
        public static Func<PartitionItem, bool> PartitionCandidateFilterTwo;
        public static Func<PartitionInfo, bool> PartitionFilterFour;
        public static Func<PartitionInfo, bool> PartitionFilterFive;
        public static Func<DiskPartitionManagerItem, bool> DiskPartitionItemFilter;
        public static Func<DiskInfo, bool> DiskFilterFour;
        public static Func<PartitionInfo, bool> PartitionFilterSix;
        public static Func<PartitionInfo, bool> PartitionFilterSeven;
        public static Func<PartitionInfo, bool> PartitionFilterEight;
        public static Func<PreviewPartitionInfo, long> PreviewPartitionSizeSelector;
        public static Func<PreviewPartitionInfo, long> PreviewPartitionSizeSelectorTwo;
        public static Func<SuccessDocument, bool> SuccessDocumentFilterTwo;
        public static Func<DiskInfo, bool> DiskFilterFive;
        public static Func<DiskInfo, bool> DiskFilterSix;
        public static Func<PreviewPartitionInfoItem, bool> PreviewItemFilterFive;
        public static Func<PreviewPartitionInfoItem, bool> PreviewItemFilterSix;
        public static Func<PreviewPartitionInfoItem, bool> PreviewItemFilterSeven;
        public static Func<PreviewPartitionInfoItem, bool> PreviewItemFilterEight;
        public static Func<SuccessDocument, bool> SuccessDocumentFilterThree;
        public static Func<DiskPartitionManagerItem, bool> DiskPartitionItemFilterTwo;
        public static Func<DiskInfo, bool> DiskFilterSeven;
        public static Func<DiskPartitionManagerItem, bool> DiskPartitionItemFilterThree;
        public static Func<PartitionItem, bool> PartitionCandidateFilterThree;
        public static Func<PartitionInfo, bool> PartitionFilterNine;
        public static Func<PartitionInfo, bool> PartitionFilterTen;
        public static Func<PartitionInfo, bool> PartitionFilterEleven;
        public static Func<PartitionInfo, bool> PartitionFilterTwelve;
        public static Func<DiskInfo, bool> DiskFilterEight;
        public static Func<PartitionInfo, PartitionInfo> PartitionIdentitySelector;
        public static Func<DiskInfo, DiskInfo> DiskIdentitySelector;
        public static Func<DiskInfo, int> DiskIndexSelector;
        public static Action PendingAction;
        public static Func<PreviewPartitionInfo, PartitionItem> PreviewPartitionCandidateSelector;
        public static Func<DiskInfo, bool> DiskFilterNine;
        public static Func<PartitionInfo, PartitionInfo> PartitionIdentitySelectorTwo;
        public static Func<DiskInfo, DiskInfo> DiskIdentitySelectorTwo;
        public static Func<DiskInfo, int> DiskIndexSelectorTwo;
        public static Func<DiskPartitionManagerItem, bool> DiskPartitionItemFilterFour;
        public static Func<PartitionItem, bool> PartitionCandidateFilterFour;
        public static Func<DiskPartitionManagerItem, IEnumerable<PartitionItem>> DiskPartitionCandidatesSelector;
        public static Func<SuccessDocument, long> SuccessArchiveIdSelector;
        public static Func<PartitionInfo, bool> PartitionFilterThirteen;
        public static Func<PartitionInfo, long> PartitionOffsetSelectorTwo;
        public static Func<PartitionInfo, bool> PartitionFilterFourteen;
        public static Func<PartitionInfo, bool> PartitionFilterFifteen;
        public static Func<PartitionInfo, long> PartitionOffsetSelectorThree;
        public static Func<PartitionInfo, bool> PartitionFilterSixteen;
        public static Func<PartitionInfo, bool> PartitionFilterSeventeen;
        public static Func<PartitionItem, bool> PartitionCandidateFilterFive;
        public static Func<PartitionInfo, bool> PartitionFilterEighteen;
        public static Func<PartitionItem, long> PartitionCandidateSizeSelector;
        public static Func<RestorePartitionInfo, string> RestorePartitionNameSelector;
        public static Func<PartitionInfo, bool> PartitionFilterNineteen;
        public static Func<PartitionItem, bool> PartitionCandidateFilterSix;
        public static Func<PartitionItem, bool> PartitionCandidateFilterSeven;
        public static Func<PartitionItem, long> PartitionCandidateSizeSelectorTwo;
        public static Func<RestorePartitionInfo, bool> RestorePartitionFilter;
        public static Func<DiskInfo, bool> DiskFilterTen;
        public static Func<DiskInfo, bool> DiskFilterEleven;
        public static Func<PartitionInfo, bool> PartitionFilterTwenty;
        public static Func<DiskInfo, bool> DiskFilterTwelve;
        public static Func<DiskInfo, bool> DiskFilterThirteen;
        public static Func<PartitionInfo, bool> PartitionFilterTwentyOne;
        public static Func<DiskInfo, bool> DiskFilterFourteen;
        public static Func<PartitionInfo, bool> PartitionFilterTwentyTwo;
        public static Action PendingActionTwo;
        /// <summary>
        /// This single instance backs all the cached delegates, so they need no per-call
        /// allocation.
        /// </summary>
        public static readonly PredicateCache Instance = new PredicateCache();

        /// <summary>
        /// The restore senders leave the system disk out on both sides (the owner's target disks
        /// and the fresh scan), so its partitions never enter a delete list.
        /// </summary>
        internal bool MatchesDiskFilterTen(DiskInfo a)
        {
            return !a.Is_system_disk;
        }

        internal bool MatchesDiskFilterEleven(DiskInfo a)
        {
            return !a.Is_system_disk;
        }

        internal bool MatchDiskFilterTwelve(DiskInfo a)
        {
            return !a.Is_system_disk;
        }

        internal bool MatchDiskFilterThirteen(DiskInfo a)
        {
            return !a.Is_system_disk;
        }

        /// <summary>
        /// Only normal partitions are candidates for deletion.
        /// </summary>
        internal bool MatchesPartitionFilterTwenty(PartitionInfo a)
        {
            return a.Partition_type == PartitionType.Normal;
        }

        internal bool MatchPartitionFilterTwentyOne(PartitionInfo a)
        {
            return a.Partition_type == PartitionType.Normal;
        }

        /// <summary>
        /// RunRestore takes the mount point of the Z partition of the first disk that is not the
        /// system disk.
        /// </summary>
        internal bool MatchDiskFilterFourteen(DiskInfo a)
        {
            return !a.Is_system_disk;
        }

        internal bool MatchPartitionFilterTwentyTwo(PartitionInfo a)
        {
            return a.Drive_letter == "Z";
        }

        /// <summary>
        /// Queued on the UI thread after the reboot has been scheduled: the application closes.
        /// </summary>
        internal void RunPendingActionTwo()
        {
            System.Windows.Application.Current.Shutdown();
        }

        /// <summary>
        /// Asks WPF to query the commands' CanExecute again.
        /// </summary>
        internal void RefreshOnUi()
        {
            System.Windows.Input.CommandManager.InvalidateRequerySuggested();
        }

        /// <summary>
        /// Target disks: online, with a known partition table and writable (as ReloadTargetDisks).
        /// </summary>
        internal bool IsDiskIncluded(DiskInfo d)
        {
            return d.Is_online && d.Dpt_type != PartitionTableType.Unknown && d.Hardware_type != HardwareType.ReadOnly;
        }

        /// <summary>
        /// Clears the check mark of a scanned disk before it is shown.
        /// </summary>
        internal DiskInfo MapDisk(DiskInfo d)
        {
            d.IsSelectedCheck = false;
            return d;
        }

        internal int SelectDiskIndex(DiskInfo d)
        {
            return d.Index;
        }

        /// <summary>
        /// One source partition item per previewed partition of the backup, unchecked.
        /// </summary>
        internal PartitionItem MapPreviewPartition(PreviewPartitionInfo p)
        {
            return new PartitionItem
            {
                DriveLetter = p.Drive_letter,
                PartOffset = p.Part_offset,
                UsedSize = p.Used_size,
                PartSize = p.Part_size,
                PartName = p.Part_name,
                WindowsVersion = p.Windows_version,
                FilesysType = p.Filesys_type,
                PartType = p.Partition_type,
                OriginType = p.Origin_partition_type,
                BitlockerStatus = p.Bitlocker_status
            };
        }
    }

    private sealed class DiskIdMatcher
    {
        public DiskInfo Disk;

        /// <summary>
        /// Compares Device_id the same way as DiskDeviceMatcher.MatchesDevice.
        /// </summary>
        internal bool MatchesDeviceId(DiskInfo a)
        {
            return a.Device_id == this.Disk.Device_id;
        }
    }

    private sealed class RestoreMd5Matcher
    {
        public string ExpectedMd5;

        /// <summary>
        /// This is ordinal string equality, so case differences in the MD5 text count as a
        /// mismatch.
        /// </summary>
        internal bool MatchesMd5(RestoreDiskInfo disk)
        {
            return disk.Disk_md5 == ExpectedMd5;
        }
    }

    private sealed class DiskItemsLoader
    {
        public List<PreviewDiskInfo> PreviewDisks;
        public RestoreViewModel Owner;

        internal void LoadDiskItems()
        {
            DiskItemMapper mapper = new DiskItemMapper();
            // The refresh is only queued to the UI thread here, so it may run before or after the
            // collections below are replaced.
            DispatcherHelper.AsyncRunOnUI(PredicateCache.PendingAction ?? (PredicateCache.PendingAction = PredicateCache.Instance.RefreshOnUi));
            // Reset before mapping because MapToDiskItem increments diskIndex on every call. The
            // collection constructor enumerates the Select once, so three preview disks get
            // indexes 0, 1 and 2 in PreviewDisks order.
            mapper.diskIndex = 0;
            Owner.DiskPartManagerItemCollection = new ObservableCollection<DiskPartitionManagerItem>(PreviewDisks.Select(mapper.MapToDiskItem));

            List<DiskInfo> disks = PipeClient.GetInstance().CloneDisks();
            // A null or empty scan result gives an empty collection rather than null, so the bound
            // collection is always replaced.
            if (disks != null && disks.Count() > 0)
            {
                // Scanned disks are filtered, mapped and then sorted by disk index. The sort does
                // not depend on the order the scan returned them in.
                Owner.DiskPartInfoItemCollection = new ObservableCollection<DiskInfo>(disks
                    .Where(PredicateCache.DiskFilterNine ?? (PredicateCache.DiskFilterNine = PredicateCache.Instance.IsDiskIncluded))
                    .Select(PredicateCache.DiskIdentitySelectorTwo ?? (PredicateCache.DiskIdentitySelectorTwo = PredicateCache.Instance.MapDisk))
                    .OrderBy(PredicateCache.DiskIndexSelectorTwo ?? (PredicateCache.DiskIndexSelectorTwo = PredicateCache.Instance.SelectDiskIndex)));
            }
            else
            {
                Owner.DiskPartInfoItemCollection = new ObservableCollection<DiskInfo>();
            }
            Owner.RestoreSelectStateViewType = DataLoadingState.RestoreDataSelect;
        }
    }

    private sealed class DiskItemMapper
    {
        public int diskIndex;

        /// <summary>
        /// This mapper keeps state: each call uses the current diskIndex and then advances it.
        /// Enumerating the same mapping twice without a reset would number the second pass from
        /// where the first one stopped.
        /// </summary>
        internal DiskPartitionManagerItem MapToDiskItem(PreviewDiskInfo disk)
        {
            DiskPartitionManagerItem item = new DiskPartitionManagerItem()
            {
                DiskIndex = diskIndex,
                DptType = disk.Dpt_type,
                DiskSize = disk.Disk_size,
                DiskMD5 = disk.Disk_md5,
                DiskName = disk.Disk_name
            };
            item.PartitionManagerItems = new ObservableCollection<PartitionItem>(disk.Parts.Select(
                PredicateCache.PreviewPartitionCandidateSelector ?? (PredicateCache.PreviewPartitionCandidateSelector = PredicateCache.Instance.MapPreviewPartition)));
            diskIndex++;
            return item;
        }
    }
}
