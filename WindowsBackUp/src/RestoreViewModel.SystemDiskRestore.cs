/*
 * Drives a system-disk restore. RunRestore prepares a boot-time recovery environment on the system
 * drive, writes a PEConfigInfo JSON file there, asks the user to confirm, and then reboots.
 * DiskRestoreWorker.Run builds the restore request, sends it over the shared-memory pipe client
 * and starts waiting. Replies from the helper come back through HandlePipeMessage or
 * HandleCommunicationError into UpdateRestoreResult. RemoteMessageContext turns a reply into
 * progress, a final view state and a history entry on the UI thread, while DownloadCleanup
 * detaches the download client and marks the restore failed. The small matcher classes each hold
 * one captured value, so their methods can serve as LINQ predicates.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using TS.Downloader;
using TS.MvvmLight.Messaging;
using TS.MvvmLight.Threading;
using WindowsBackUp.Helper;
using WindowsBackUp.Manager;
using WindowsBackUp.Models;
using WindowsBackUp.Models.BackupBindingData;
using WindowsBackUp.Models.BackupDataBase;
using WindowsBackUp.Models.Enums;
using WindowsBackUp.Models.PipeMsgModels;
using WindowsBackUp.Views;

public sealed partial class RestoreViewModel : ViewModelBase2
{
	/// <summary>
	/// Runs the preparation steps in order and stops at the first failure, which is reported as
	/// Failed_UnzipError through DownloadPartition; any exception ends as Failed_Unkonow. Only a
	/// confirmed dialog leads to the reboot, and declining reports Stop.
	/// </summary>
	private void RunRestore()
	{
		try
		{
			MountPointMatcher mountPointMatcher = new MountPointMatcher();
			// A cancel requested before any work begins leaves nothing to undo, so the method
			// simply returns.
			if (this.isCancelRequested)
			{
				this.Logger.Info("Process Forced exit");
				return;
			}
			// Progress is set to 0.99, just short of the 1.0 that SendResult uses for completion.
			// Cancelling is disabled because the steps that follow change the system drive.
			this.RestoreProgressValue = 0.99;
			this.CancelRestoreBtnIsEnabled = false;
			ArchiveHelper.ExtractArchive(Environment.CurrentDirectory + "\\BootManager64.exe" + this.backupFileName, Path.Combine(Environment.CurrentDirectory, "BootManager.exe"));
			// The mount point comes from the first matching partition of the first disk that
			// passes the cached filters. When no disks are returned or nothing matches, the
			// null-conditional chain yields null and a fixed fallback from StringResources is used
			// instead.
			List<DiskInfo> disks = PipeClient.GetInstance().CloneDisks();
			DiskInfo systemDisk = (disks == null) ? null : disks.FirstOrDefault(PredicateCache.Instance.MatchDiskFilterFourteen);
			string mountPoint = systemDisk?.Partitions?.FirstOrDefault(PredicateCache.Instance.MatchPartitionFilterTwentyTwo)?.Mount_point;
			mountPointMatcher.MountPoint = mountPoint ?? StringResources.Decode(1380051692);
			// A null config is treated as an unzip failure, and the run ends before anything is
			// written to the mount point.
			PEConfigInfo peMetaData = BackupDiscovery.CreateConfigFile(mountPointMatcher.MountPoint, this.backUpFilePath);
			if (peMetaData == null)
			{
				this.DownloadPartition(ErrorCode.Failed_UnzipError);
				return;
			}
			// MBR is the default. It is replaced only when a current disk reports the chosen mount
			// point, and the value later decides whether the boot script runs with the GPT option.
			PartitionTableType disk_partition_type = PartitionTableType.MBR;
			this.Logger.Info("restore_task: " + mountPointMatcher.MountPoint);
			// The disks are queried again, and the disk that holds the mount point is looked up in
			// this fresh list.
			List<DiskInfo> currentDisks = PipeClient.GetInstance().CloneDisks();
			DiskInfo diskInfo = (currentDisks == null) ? null : currentDisks.FirstOrDefault(mountPointMatcher.HasMountPoint);
			bool flag = diskInfo != null;
			if (flag)
			{
				this.Logger.Info(string.Format("getDiskPartitionType diskInfo.Dpt_type:{0}", diskInfo.Dpt_type));
				disk_partition_type = diskInfo.Dpt_type;
			}
			// The config is written before the recovery files are copied, so a later copy failure
			// leaves this file in place.
			SerializableHelper.ObjToJsonAndWriteJsonFile(peMetaData, "PEConfigInfo", mountPointMatcher.MountPoint + "\\PEConfigInfo");
			// If copying the recovery_dism tree to the system drive fails, the run ends as an
			// unzip failure before any boot setting changes.
			if (!ArchiveHelper.CopyDirectoryTree(Path.Combine(Environment.CurrentDirectory, "recovery_dism"), Environment.GetEnvironmentVariable("SystemDrive") + "\\recovery_dism.exe"))
			{
				this.DownloadPartition(ErrorCode.Failed_UnzipError);
				return;
			}
			File.SetAttributes(Environment.GetEnvironmentVariable("SystemDrive") + "\\recovery_dism.exe", FileAttributes.Hidden);
			// The working folder is removed only after the copy has succeeded, and Delete(true)
			// also removes its contents.
			DirectoryInfo directoryInfo = new DirectoryInfo(Path.Combine(Environment.CurrentDirectory, "recovery_dism"));
			bool exists = directoryInfo.Exists;
			if (exists)
			{
				directoryInfo.Delete(true);
			}
			this.ReportSelectedBackup("e88f2198d9e58179e4babbe4bba4", StringResources.Decode(1380004812));
			if (this.isCancelRequested)
			{
				this.Logger.Info("End Of Process Force Close");
			}
			// The dialog's boolean result chooses between restarting and stopping. The title,
			// message and button texts are looked up through Localizer.
			if (DialogService.ShowConfirmDialog(Localizer.GetString(StringResources.Decode(1380051933)), Localizer.GetString(StringResources.Decode(1379994538)), Localizer.GetString(StringResources.Decode(1379993552)), MessageLevel.Warning))
			{
				// Boot settings are written for the system drive, with the GPT flag taken from
				// disk_partition_type, before "shutdown -r -t 3" schedules a restart three seconds
				// later.
				ShellCommands.RunScriptWithOptions(disk_partition_type == PartitionTableType.GPT, Environment.GetEnvironmentVariable("SystemDrive"));
				Process.Start("shutdown", "-r -t 3");
				// The UI follow-up is queued asynchronously, so this method does not wait on the
				// dispatcher.
				DispatcherHelper.AsyncRunOnUI(PredicateCache.Instance.RunPendingActionTwo);
			}
			else
			{
				this.DownloadPartition(ErrorCode.Stop);
			}
		}
		catch (Exception ex)
		{
			this.DownloadPartition(ErrorCode.Failed_Unkonow);
			this.Logger.Error(ex);
		}
	}

	/// <summary>
	/// This handler and HandlePipeMessage both pass the reply unchanged to UpdateRestoreResult, so
	/// both paths end in the same result handling.
	/// </summary>
	private void HandleCommunicationError(BaseLibCommunicationInfo<string> dispose_information)
	{
		this.UpdateRestoreResult(dispose_information);
	}

	private void HandlePipeMessage(BaseLibCommunicationInfo<string> dispose_information)
	{
		this.UpdateRestoreResult(dispose_information);
	}

	/// <summary>
	/// Serves as a predicate that finds the history entry whose Archive_Id equals the selected
	/// document id.
	/// </summary>
	private bool IsSelectedArchive(SuccessDocument item)
	{
		return item.Archive_Id == this.SelectSuccessDocumentsID;
	}

	/// <summary>
	/// Null names never count. Any other name counts unless it ends with backupFileName; for
	/// example, "a.bak" counts when backupFileName is "b.bak".
	/// </summary>
	private bool IsOtherBackupFile(string oldName)
	{
		return oldName != null && !oldName.EndsWith(this.backupFileName);
	}

	private sealed class ArchiveIdFilter
	{
		public long archiveId;

		internal bool Matches(SuccessDocument item)
		{
			return item.Archive_Id == this.archiveId;
		}
	}

	/// <summary>
	/// A partition matches only when its offset, size, file system type, origin type and partition
	/// type all equal the preview item's; a single differing field, such as size, rejects it.
	/// </summary>
	private sealed class PartitionMatcher
	{
		public PreviewPartitionInfoItem previewPartition;

		internal bool MatchesPartition(PartitionInfo partition)
		{
			return partition.Disk_offset == this.previewPartition.Part_offset
				&& partition.Total_size == this.previewPartition.Part_size
				&& partition.System_type == this.previewPartition.Filesys_type
				&& partition.Origin_partition_type == this.previewPartition.Origin_partition_type
				&& partition.Partition_type == this.previewPartition.Partition_type;
		}
	}

	private sealed class MountLetterMatcher
	{
		public string driveLetter;

		/// <summary>
		/// Only Normal partitions with a non-empty mount point qualify, which also keeps Substring
		/// from throwing on an empty string. Only the first character is compared, ignoring case,
		/// so "c:\" matches driveLetter "C".
		/// </summary>
		internal bool IsMountedOnLetter(PartitionInfo partition)
		{
			return partition.Partition_type == PartitionType.Normal
				&& !string.IsNullOrEmpty(partition.Mount_point)
				&& partition.Mount_point.Substring(0, 1).Equals(this.driveLetter, StringComparison.OrdinalIgnoreCase);
		}
	}

	private sealed class DiskRestoreWorker
	{
		public RestoreViewModel owner;

		public DiskRestorePipeMsgSendInfo restoreInfo;

		/// <summary>
		/// For each current disk that passes the restore filter, finds the request entry whose md5
		/// matches a hash computed from the disk's size, table type and identity fields. Disks
		/// without an entry are skipped. Entries whose Init_disk_type is NONE receive the partition
		/// offsets to delete, and then the whole request is serialized and sent.
		/// </summary>
		internal void Run()
		{
			List<DiskInfo> selectedDisks = this.owner.DiskPartInfoItemCollection.Where(PredicateCache.Instance.MatchDiskFilterTwelve).ToList<DiskInfo>();
			List<DiskInfo> disks = PipeClient.GetInstance().CloneDisks();
			List<DiskInfo> radioRestoreDisks = (disks == null) ? new List<DiskInfo>() : disks.Where(PredicateCache.Instance.MatchDiskFilterThirteen).ToList<DiskInfo>();
			foreach (DiskInfo disk in radioRestoreDisks)
			{
				DiskIdMatcher diskMatcher = new DiskIdMatcher();
				diskMatcher.Disk = disk;
				RestoreMd5Matcher md5Matcher = new RestoreMd5Matcher();
				md5Matcher.ExpectedMd5 = DiskHashCalculator.ComputeDiskMd5((ulong)disk.Sector_size, (ulong)disk.Total_size, disk.Dpt_type, disk.Name, disk.Vendor_name, disk.Serial_number, disk.Product_name, disk.Uuid);
				RestoreDiskInfo itemRestoreDisk = this.restoreInfo.Disk_infos.FirstOrDefault(md5Matcher.MatchesMd5);
				if (itemRestoreDisk == null)
				{
					continue;
				}
				bool flag = itemRestoreDisk.Init_disk_type == InitDiskTableState.NONE;
				if (flag)
				{
					// For each filtered partition on the user-selected copy of the disk, the live
					// partition with a matching origin type supplies its Disk_offset. Sources
					// without a match add nothing, so the list can be empty.
					List<long> target_del_part_offsets = new List<long>();
					DiskInfo item = selectedDisks.FirstOrDefault(diskMatcher.MatchesDeviceId);
					if (item != null)
					{
						foreach (PartitionInfo source in item.Partitions.Where(PredicateCache.Instance.MatchPartitionFilterTwentyOne).ToList<PartitionInfo>())
						{
							OriginPartitionMatcher partitionMatcher = new OriginPartitionMatcher();
							partitionMatcher.Partition = source;
							PartitionInfo item2 = disk.Partitions.FirstOrDefault(partitionMatcher.MatchesOriginType);
							if (item2 != null)
							{
								target_del_part_offsets.Add(item2.Disk_offset);
							}
						}
					}
					itemRestoreDisk.Target_del_part_offsets = target_del_part_offsets;
				}
			}
			// Data_size is the byte count of the JSON in the system default encoding, while Data
			// carries the object itself; both describe the same restoreInfo.
			string msgDataJson = SerializableHelper.SerializeJsonCaseName(this.restoreInfo);
			BaseLibCommunicationSendInfo<DiskRestorePipeMsgSendInfo> model = new BaseLibCommunicationSendInfo<DiskRestorePipeMsgSendInfo>
			{
				Request_cmd = 3,
				Control_cmd = ControlCommand.Start,
				Module_id = BackupScenario.BackUpAndRestore,
				Has_data = true,
				Data_size = Encoding.Default.GetByteCount(msgDataJson),
				Data = this.restoreInfo
			};
			// The pending flag, start time, elapsed time and progress are reset before the send,
			// so a reply that arrives right afterwards finds fresh state. OnEnter(20000) is called
			// only after the send.
			this.owner.isImportPending = true;
			this.owner.restoreStartTime = DateTime.UtcNow;
			this.owner.ConsumedTime = TimeSpan.Zero;
			this.owner.RestoreProgressValue = 0.0;
			this.owner.Logger.Info("开始发送恢复指令");
			SharedMemoryPipeClient.GetInstance().SendSucceeded<DiskRestorePipeMsgSendInfo>(model);
			this.owner.OnEnter(20000);
		}
	}

	private sealed class DownloadCleanup
	{
		public ErrorCode errorCode;

		public RestoreViewModel owner;

		/// <summary>
		/// Stop is not reported. Any other code is reported as "(EO-n)"; for example, a code with
		/// value 5 gives "(EO-5)". Whether or not detaching and disposing the download client
		/// throws, the error code and the failed state are set.
		/// </summary>
		internal void Cleanup()
		{
			if (this.errorCode != ErrorCode.Stop)
			{
				string code = string.Format("(EO-{0})", (int)this.errorCode);
				this.owner.ReportSelectedBackup("e88f2198d9e58179e4babbe4bba4", code);
			}
			try
			{
				this.owner.Logger.Info(string.Format("发送恢复结果给PE的状态码:{0}", this.errorCode));
				SingleDownloadClient instance = SingleDownloadClient.Instance;
				// The handlers are removed before Dispose, so the shared instance raises no more
				// events into this view model.
				instance.DownloadProgressChanged -= this.owner.DownloadProgressChanged;
				instance.DownloadFileCompleted -= this.owner.DownloadFileCompleted;
				instance.Dispose();
				this.owner.RestoreErrorCode = this.errorCode;
				this.owner.RestoreViewProcessStateType = RestoreViewProcessType.SystemRestoreProcessFailed;
			}
			catch (Exception ex)
			{
				this.owner.RestoreErrorCode = this.errorCode;
				this.owner.RestoreViewProcessStateType = RestoreViewProcessType.SystemRestoreProcessFailed;
				this.owner.Logger.Error(ex, ex.Message);
			}
		}
	}

	private sealed class RemoteMessageContext
	{
		public RestoreViewModel owner;

		public BaseLibCommunicationInfo<string> response;

		/// <summary>
		/// SyncRunOnUI runs SendResult on the UI thread and returns only after it finishes, because
		/// SendResult sets bound view-model properties.
		/// </summary>
		internal void NotifyOnUI()
		{
			DispatcherHelper.SyncRunOnUI(this.SendResult);
		}

		internal void SendResult()
		{
			try
			{
				// A disk-list refresh message is sent first, whatever the reply turns out to be.
				Messenger.Default.Send<MsgType>(MsgType.UpdateDisk, MsgType.UpdateDisk);
				this.owner.Logger.Info("Receive Message from WindowsBackUpHelper.exe");
				// A null reply is treated as success. It gets the same report, full progress,
				// completed state and history entry as Error_code Succ.
				if (this.response == null)
				{
					this.owner.Logger.Info("dispose_information == null");
					this.owner.ReportSelectedBackup("e88f2198d9e58179e4babbe4bba4", StringResources.Decode(1380004812));
					this.owner.RestoreProgressValue = 1.0;
					this.owner.RestoreViewProcessStateType = RestoreViewProcessType.SystemRestoreProcessSuccess;
					// History entries are written only when the restore was not started by an
					// import, and the async call is not awaited.
					if (this.owner.invokeType != SystemRestoreInvokeType.ImportInvoke)
					{
						BackupLogManager.Instance.AddRestoreBackupSuccessLogAsync(this.owner.restoreTotalBytes, this.owner.selectSuccessDocumentsId, 1, this.owner.selectedDisk?.Name, StringResources.Decode(1380028912), this.owner.backUpFilePath, new List<string>()).ConfigureAwait(false);
					}
					return;
				}
				this.owner.Logger.Info(string.Format("dispose_information:{0}", this.response.Error_code));
				JsonSerializerSettings settings = new JsonSerializerSettings
				{
					NullValueHandling = NullValueHandling.Ignore
				};
				if (this.response.Error_code == ErrorCode.Succ)
				{
					this.owner.ReportSelectedBackup("e88f2198d9e58179e4babbe4bba4", StringResources.Decode(1380004812));
					if (!string.IsNullOrEmpty(this.response.Data))
					{
						JsonConvert.DeserializeObject<DiskBackUpPipeFailReceiveInfo>(this.response.Data, settings);
					}
					this.owner.RestoreProgressValue = 1.0;
					this.owner.RestoreViewProcessStateType = RestoreViewProcessType.SystemRestoreProcessSuccess;
					if (this.owner.invokeType != SystemRestoreInvokeType.ImportInvoke)
					{
						BackupLogManager.Instance.AddRestoreBackupSuccessLogAsync(this.owner.restoreTotalBytes, this.owner.selectSuccessDocumentsId, 1, this.owner.selectedDisk?.Name, StringResources.Decode(1380028912), this.owner.backUpFilePath, new List<string>()).ConfigureAwait(false);
					}
				}
				else if (this.response.Error_code == ErrorCode.Stop)
				{
					// Stop marks the view as failed with RestoreErrorCode Stop, but it writes no
					// report and no history entry.
					if (!string.IsNullOrEmpty(this.response.Data))
					{
						JsonConvert.DeserializeObject<DiskBackUpPipeFailReceiveInfo>(this.response.Data, settings);
					}
					this.owner.RestoreErrorCode = ErrorCode.Stop;
					this.owner.RestoreViewProcessStateType = RestoreViewProcessType.SystemRestoreProcessFailed;
				}
				else
				{
					// Any other code is reported as "(EO-n)". The history receives one entry made
					// of the failing partition's letter and offset; for example, letter "D" and
					// offset 1048576 give "D,(EO-1048576)". When Data is empty, the default info
					// object is used.
					string code = string.Format("(EO-{0})", (int)this.response.Error_code);
					this.owner.ReportSelectedBackup("e88f2198d9e58179e4babbe4bba4", code);
					DiskBackUpPipeFailReceiveInfo info = new DiskBackUpPipeFailReceiveInfo();
					if (!string.IsNullOrEmpty(this.response.Data))
					{
						info = JsonConvert.DeserializeObject<DiskBackUpPipeFailReceiveInfo>(this.response.Data, settings);
					}
					List<string> failPatitionInfos = new List<string>();
					string failInfo = info.Failed_part_letter + "," + string.Format("(EO-{0})", info.Failed_part_offset);
					failPatitionInfos.Add(failInfo);
					this.owner.RestoreErrorCode = this.response.Error_code;
					this.owner.RestoreViewProcessStateType = RestoreViewProcessType.SystemRestoreProcessFailed;
					if (this.owner.invokeType != SystemRestoreInvokeType.ImportInvoke)
					{
						BackupLogManager.Instance.AddRestoreBackupFailedLogAsync(this.owner.restoreTotalBytes, this.owner.selectSuccessDocumentsId, 1, this.owner.selectedDisk?.Name, this.owner.backUpFilePath, this.owner.RestoreErrorCode, failPatitionInfos).ConfigureAwait(false);
					}
				}
			}
			catch (Exception ex)
			{
				// Exceptions while handling the reply, including malformed JSON, end in
				// Failed_Unkonow and the failed state.
				this.owner.RestoreErrorCode = ErrorCode.Failed_Unkonow;
				this.owner.RestoreViewProcessStateType = RestoreViewProcessType.SystemRestoreProcessFailed;
				this.owner.Logger.Error(ex, ex.Message);
			}
		}
	}

	private sealed class DiskIdentityMatcher
	{
		public DiskInfo targetDisk;

		/// <summary>
		/// Compares the candidate with the captured targetDisk using the == operator.
		/// </summary>
		internal bool Matches(DiskInfo disk)
		{
			return disk == this.targetDisk;
		}
	}

	private sealed partial class DiskRestoreSender
	{
		public RestoreViewModel Owner;

		public DiskRestorePipeMsgSendInfo RestoreInfo;
	}
}
