using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using TS.MvvmLight.Threading;
using WindowsBackUp.Models;
using WindowsBackUp.Models.BackupBindingData;
using WindowsBackUp.Models.PipeMsgModels;
using WindowsBackUp.Views;

public sealed partial class RestoreViewModel : DiskViewModel
{
    private sealed partial class PipeDiskRestoreHelper
    {
        internal void SendDiskRestoreRequest()
        {
            SharedMemoryPipeClient.GetInstance().SendSucceeded(DiskRestoreRequest);
        }
    }

    private sealed class DiskMd5Matcher
    {
        public string ExpectedMd5;

        /// <summary>
        /// This is ordinal string equality, so case differences in the MD5 text count as a
        /// mismatch.
        /// </summary>
        internal bool MatchesExpectedMd5(RestoreDiskInfo disk)
        {
            return disk.Disk_md5 == ExpectedMd5;
        }
    }

    private sealed class PreviewLoader
    {
        public List<PreviewDiskInfo> previewDisks;
        public RestoreViewModel owner;

        internal void LoadPreviewDisks()
        {
            DiskItemMapper mapper = new DiskItemMapper();
            // The refresh is only queued to the UI thread here, so it may run before or after the
            // collections below are replaced.
            DispatcherHelper.AsyncRunOnUI(DelegateCache.RefreshAction ?? (DelegateCache.RefreshAction = DelegateCache.Instance.RefreshOnUi));
            // Reset before mapping because MapToDiskItem increments diskIndex on every call. The
            // collection constructor enumerates the Select once, so three preview disks get
            // indexes 0, 1 and 2 in previewDisks order.
            mapper.diskIndex = 0;
            owner.DiskPartManagerItemCollection = new ObservableCollection<DiskPartitionManagerItem>(previewDisks.Select(mapper.MapToDiskItem));

            List<DiskInfo> disks = PipeClient.GetInstance().CloneDisks();
            // A null or empty scan result gives an empty collection rather than null, so the bound
            // collection is always replaced.
            if (disks != null && disks.Count() > 0)
            {
                // Scanned disks are filtered, mapped and then sorted by disk index. The sort does
                // not depend on the order the scan returned them in.
                owner.DiskPartInfoItemCollection = new ObservableCollection<DiskInfo>(disks
                    .Where(DelegateCache.DiskFilterNinth ?? (DelegateCache.DiskFilterNinth = DelegateCache.Instance.IsDiskIncluded))
                    .Select(DelegateCache.DiskMapperSecond ?? (DelegateCache.DiskMapperSecond = DelegateCache.Instance.MapDisk))
                    .OrderBy(DelegateCache.DiskIndexSelectorSecond ?? (DelegateCache.DiskIndexSelectorSecond = DelegateCache.Instance.SelectDiskIndex)));
            }
            else
            {
                owner.DiskPartInfoItemCollection = new ObservableCollection<DiskInfo>();
            }
            owner.RestoreSelectStateViewType = DataSelectionPage.RestoreDataSelect;
        }
    }

    private sealed class DiskMd5Filter
    {
        public string FilterMd5;

        internal bool MatchesFilterMd5(RestoreDiskInfo disk)
        {
            return disk.Disk_md5 == FilterMd5;
        }
    }

    private sealed class BackupPreviewHelper
    {
        public BaseLibCommunicationSendInfo<BackupFileTypePreviewSendInfo> FileTypePreviewRequest;

        internal void SendFileTypePreviewRequest()
        {
            SharedMemoryPipeClient.GetInstance().SendSucceeded(FileTypePreviewRequest);
        }
    }

    private sealed class PartitionMatcher2
    {
        public PartitionInfo ExpectedPartition;

        /// <summary>
        /// A partition counts as the same one only when offset, size, system type and both
        /// partition types all match. Name or label play no part in the match.
        /// </summary>
        internal bool MatchesExpectedPartition(PartitionInfo partition)
        {
            return partition.Disk_offset == ExpectedPartition.Disk_offset
                && partition.Total_size == ExpectedPartition.Total_size
                && partition.System_type == ExpectedPartition.System_type
                && partition.Origin_partition_type == ExpectedPartition.Origin_partition_type
                && partition.Partition_type == ExpectedPartition.Partition_type;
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
                DelegateCache.PreviewToPartViewMapper ?? (DelegateCache.PreviewToPartViewMapper = DelegateCache.Instance.MapPreviewPartition)));
            diskIndex++;
            return item;
        }
    }

    private sealed class RestoreCapture
    {
        public DiskRestorePipeMsgSendInfo restoreRequest;
        public RestoreViewModel owner;
    }

    private sealed class NameCapture
    {
        public string capturedName;
    }

    private sealed class RestoreSendState
    {
        public BaseLibCommunicationSendInfo<DiskRestorePipeMsgSendInfo> sendInfo;
    }

    private sealed class PartitionItemCapture
    {
        public PreviewPartitionInfoItem partitionItem;
    }

    private sealed class DiskRestoreCheckState
    {
        public string capturedText;
    }

    private sealed class PartitionItemHolder
    {
        public PreviewPartitionInfoItem partitionItem;
    }
}
