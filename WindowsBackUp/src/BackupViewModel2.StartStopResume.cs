using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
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

public sealed partial class BackupViewModel2 : DiskViewModel
{
	/// <summary>
	/// Returns a name with every invalid file-name character replaced by '_'. Null, empty or
	/// failing input always yields the translated default name, never null.
	/// </summary>
	private string SanitizeFileName(string a)
	{
		string text = LanguageManager.Translate("FileName");
		bool flag = string.IsNullOrEmpty(a);
		string result;
		if (flag)
		{
			AppLogger3.LogInfo("[BackupTaskList] [(\u0005E<4o\r4C<a\u000ef]1\u0016天冴啮帴姴夯塇\u2005");
			result = text;
		}
		else
		{
			try
			{
				char[] array = Path.GetInvalidFileNameChars();
				for (int num = 0; num < array.Length; num++)
				{
					char c = array[num];
					a = a.Replace(c, '_');
				}
				// Whitespace is trimmed before dots, so " .a:b. " becomes "a_b". A leading space
				// behind a dot stays: ". x" becomes " x".
				a = a.Trim().Trim(new char[]
				{
					'.'
				});
				// A name made only of dots or spaces, such as "...", ends up empty and falls back
				// to the translated default.
				if (string.IsNullOrEmpty(a))
				{
					a = text;
					AppLogger3.LogInfo("[BackupTaskList] [(\u0004\u0004E<4i+K>a\u000ef-\u000b[n6牷ｋ嚍夥塑。");
				}
				result = a;
			}
			catch (Exception ex)
			{
				AppLogger3.LogError("[BackupTaskList] [SanitizeFileName]: " + ex.Message);
				result = text;
			}
		}
		return result;
	}

	/// <summary>
	/// Returns the largest single file size allowed on the drive holding the path. Blank paths,
	/// unresolvable roots and any exception give long.MaxValue, meaning no cap.
	/// </summary>
	private long GetMaxFileSizeForPath(string a)
	{
		try
		{
			if (string.IsNullOrWhiteSpace(a))
			{
				return long.MaxValue;
			}
			string text = Path.GetPathRoot(a);
			if (string.IsNullOrEmpty(text))
			{
				// A relative path has no root, so it is resolved against the process's current
				// directory before the root is read again.
				string fullPath = Path.GetFullPath(a);
				a = fullPath;
				text = Path.GetPathRoot(a);
			}
			if (string.IsNullOrEmpty(text))
			{
				return long.MaxValue;
			}
			// DriveInfo.DriveFormat throws for a drive that is not ready. The catch below then
			// returns no cap.
			DriveInfo driveInfo = new DriveInfo(text);
			string driveFormat = driveInfo.DriveFormat;
			// When the drive format matches this name (compared ignoring case), files are capped
			// at 4294967295 bytes, which is 2^32 - 1, one byte under 4 GiB. Any other format, or a
			// blank format, falls through to no limit.
			if (!string.IsNullOrEmpty(driveFormat) && driveFormat.Equals("\u0011J40k\u000bD tto", StringComparison.OrdinalIgnoreCase))
			{
				return uint.MaxValue;
			}
		}
		catch (Exception ex)
		{
			AppLogger3.LogError("[BackupTaskList] [GetFileSystemType]: " + ex.Message);
		}
		return long.MaxValue;
	}

	private void StartScheduledTaskOnUi(long a)
	{
		try
		{
			// Posted without waiting. The id is marked so that StartBackupTask and the run's end
			// show task tips instead of dialogs, then the task starts as the task list's start
			// does. A failure to post is only logged, and the task is not started.
			DispatcherHelper.AsyncRunOnUI(() =>
			{
				if (!this.taskTipTaskIds.Contains(a))
				{
					this.taskTipTaskIds.Add(a);
				}
				this.StartBackupTask(a, false);
			});
		}
		catch (Exception ex)
		{
			AppLogger3.LogError(string.Format(ExecutionGuard.aup(249334430), a, ex.Message));
		}
	}

	/// <summary>
	/// Takes the size from the info block matching the task type. Null input, other types or a
	/// missing block give 0.
	/// </summary>
	private long GetTaskTotalItemSize(TaskCompleteInfo a)
	{
		bool flag = a != null && a.Task?.TaskType == BackupType.System && a.SystemTaskInfo != null;
		long result;
		if (flag)
		{
			result = (long)a.SystemTaskInfo.TotalItemSize;
		}
		else
		{
			if (a != null && a.Task?.TaskType == BackupType.Files && a.FileTaskInfo != null)
			{
				result = (long)a.FileTaskInfo.TotalItemSize;
			}
			else
			{
				if (a != null && a.Task?.TaskType == BackupType.Disk && a.DiskTaskInfo != null)
				{
					result = (long)a.DiskTaskInfo.TotalItemSize;
				}
				else
				{
					result = 0L;
				}
			}
		}
		return result;
	}

	private void ResetBackupState()
	{
		try
		{
			AppLogger3.LogInfo("[TaskManager] [ResetBackupingBackupTask]: (\u0004\u0004E,f(K<I9i!P>p!Q$\u001f$d%X>c.\u00017t)T:r?Y>\u007f.\u00017x?^;r\u000bY=pi");
			// Blocks until the reload finishes on the UI thread, so the refreshes in finally see
			// the reloaded tasks.
			DispatcherHelper.SyncRunOnUI(new Action(this.ReloadBackupTasks));
		}
		catch (Exception ex)
		{
			AppLogger3.LogError("[TaskManager] [ResetBackupingBackupTask]: " + ex.Message);
		}
		finally
		{
			this.RefreshBackupTaskList();
			this.UpdateTaskComboxStatus();
			this.RefreshBackupSummary();
			this.isRefreshing = false;
			AppLogger3.LogInfo("[TaskManager] [ResetBackupingBackupTask]: (\u0004\u0004E,f(K<I9i!P>p!Q$\u001f$d%X>c.\u00017t)T:r?Y>\u007f.\u00017x?^;r\u000bYT{");
		}
	}

	/// <summary>
	/// a is the task id. Checks run in this order: registration, target path, free space,
	/// running-task limit, then stored send info. Returns true only if the pipe command was sent.
	/// </summary>
	public bool StartBackupTask(long a, bool e)
	{
		BackupTaskModel backupTaskModel = null;
		bool result;
		try
		{
			if (this.ExcutingBackupTasks == null)
			{
				this.ExcutingBackupTasks = new ObservableCollection<BackupTaskModel>();
			}
			// An unknown id, or a null task list, is logged and refused without any dialog.
			backupTaskModel = (this.BackupTasks == null) ? null : Enumerable.FirstOrDefault<BackupTaskModel>(this.BackupTasks, (BackupTaskModel x) => x.BackupTaskCompleteInfo.Task.TaskId == a);
			if (backupTaskModel == null)
			{
				AppLogger3.LogError(string.Format(ExecutionGuard.aup(249333017), a));
				return false;
			}
			bool flag3 = this.EnsureRegistered(string.Format(ExecutionGuard.aup(249320048), NavigationTarget.TaskListRun));
			if (!flag3)
			{
				switch (backupTaskModel.BackupTaskCompleteInfo.Task.TaskType)
				{
				case BackupType.Disk:
					AppInfo.SendReport(TrackingEvent.Backup, PageEvent.DiskBackupStart, ExecutionGuard.aup(249326128));
					break;
				case BackupType.System:
					AppInfo.SendReport(TrackingEvent.Backup, PageEvent.SystemBackupStart, ExecutionGuard.aup(249326128));
					break;
				}
				return false;
			}
			// Start reports are sent here, before the path, space and limit checks, so a start is
			// reported even when one of those checks then refuses it.
			switch (backupTaskModel.BackupTaskCompleteInfo.Task.TaskType)
			{
			case BackupType.Disk:
				AppInfo.SendReport(TrackingEvent.Backup, PageEvent.DiskBackupStart, ExecutionGuard.aup(249326117));
				break;
			case BackupType.System:
				AppInfo.SendReport(TrackingEvent.Backup, PageEvent.SystemBackupStart, ExecutionGuard.aup(249326117));
				break;
			}
			string text = backupTaskModel.BackupTaskCompleteInfo.Task.FileSavePath;
			if (!this.IsValidBackupPath(text))
			{
				// A task id in taskTipTaskIds gets a per-task tip instead of the modal warning,
				// and the id is removed, so the tip shows only once. Every refusal below follows
				// the same rule.
				if (this.taskTipTaskIds.Contains(a))
				{
					DialogService.ShowTaskTip(backupTaskModel.BackupTaskCompleteInfo.Task.TaskName, TaskTipEnum.TargetUnEnable);
					this.taskTipTaskIds.Remove(a);
					return false;
				}
				DialogService.StartAsyncDialog(LanguageManager.Translate(ExecutionGuard.aup(249334734)), LanguageManager.Translate(ExecutionGuard.aup(249312246)), null, MessageLevel.Warning);
				AppLogger3.LogError("[BackupTaskList] [(\u0005E<#.K\n4Td]K9o\u0004\u0016祶塍渧呎佔挃⒘垡夯e" + text);
				return false;
			}
			if (!this.HasEnoughDiskSpace(text, backupTaskModel))
			{
				if (this.taskTipTaskIds.Contains(a))
				{
					DialogService.ShowTaskTip(backupTaskModel.BackupTaskCompleteInfo.Task.TaskName, TaskTipEnum.TargetSpaceUnEnough);
					this.taskTipTaskIds.Remove(a);
					return false;
				}
				DialogService.StartAsyncDialog(LanguageManager.Translate(ExecutionGuard.aup(249334660)), LanguageManager.Translate(ExecutionGuard.aup(249312246)), null, MessageLevel.Warning);
				AppLogger3.LogError(ExecutionGuard.aup(249332836) + text);
				return false;
			}
			// Paused and BeingCompressed tasks do not count toward the limit. With 4 logical
			// processors and 4 other tasks in any other state, the start is refused; with 3 it
			// goes ahead.
			if (this.ExcutingBackupTasks != null && this.ExcutingBackupTasks.Count((BackupTaskModel x) => x.BackupTaskExcuteType != TaskStatus2.Paused && x.BackupTaskExcuteType != TaskStatus2.BeingCompressed) >= Environment.ProcessorCount)
			{
				if (this.taskTipTaskIds.Contains(a))
				{
					DialogService.ShowTaskTip(backupTaskModel.BackupTaskCompleteInfo.Task.TaskName, TaskTipEnum.TaskCountLimit);
					this.taskTipTaskIds.Remove(a);
					return false;
				}
				DialogService.StartAsyncDialog(LanguageManager.Translate(ExecutionGuard.aup(249332791)), LanguageManager.Translate(ExecutionGuard.aup(249312246)), null, MessageLevel.Warning);
				AppLogger3.LogError(string.Format(ExecutionGuard.aup(249332755), this.ExcutingBackupTasks.Count));
				return false;
			}
			BaseLibCommunicationSendInfo<DiskBackUpPipeMsgSendInfo> baseLibCommunicationSendInfo = null;
			BaseLibCommunicationSendInfo<DiskBackUpPipeMsgSendInfo> storedSendInfo = null;
			switch (backupTaskModel.BackupTaskCompleteInfo.Task.TaskType)
			{
			case BackupType.Disk:
			{
				string backupMsgSendInfo = backupTaskModel?.BackupTaskCompleteInfo?.DiskTaskInfo?.BackupMsgSendInfo;
				storedSendInfo = (backupMsgSendInfo == null) ? null : SerializableHelper.DerializeJson<BaseLibCommunicationSendInfo<DiskBackUpPipeMsgSendInfo>>(backupMsgSendInfo);
				break;
			}
			case BackupType.System:
			{
				string backupMsgSendInfo2 = backupTaskModel?.BackupTaskCompleteInfo?.SystemTaskInfo?.BackupMsgSendInfo;
				storedSendInfo = (backupMsgSendInfo2 == null) ? null : SerializableHelper.DerializeJson<BaseLibCommunicationSendInfo<DiskBackUpPipeMsgSendInfo>>(backupMsgSendInfo2);
				break;
			}
			}
			if (storedSendInfo != null)
			{
				// Only disk tasks are checked against the current disk layout before their send
				// info is rebuilt. System tasks are rebuilt directly, and only a null result
				// counts as a layout change for them.
				switch (backupTaskModel.BackupTaskCompleteInfo.Task.TaskType)
				{
				case BackupType.Disk:
				{
					if (!this.TryBuildBackupContent(PipeClient.GetInstance().CloneDisks(), storedSendInfo, backupTaskModel.BackupTaskCompleteInfo.Task.TaskId))
					{
						if (this.taskTipTaskIds.Contains(a))
						{
							DialogService.ShowTaskTip(backupTaskModel.BackupTaskCompleteInfo.Task.TaskName, TaskTipEnum.SourceLayoutChanged);
							this.taskTipTaskIds.Remove(a);
							return false;
						}
						AppInfo.SendReport(TrackingEvent.Error, PageEvent.SourceLayoutChanged, ExecutionGuard.aup(249362913));
						DialogService.StartAsyncDialog(LanguageManager.Translate(ExecutionGuard.aup(249332934)), LanguageManager.Translate(ExecutionGuard.aup(249312246)), null, MessageLevel.Warning);
						return false;
					}
					baseLibCommunicationSendInfo = this.PrepareDiskRequest(backupTaskModel, storedSendInfo);
					break;
				}
				case BackupType.System:
					baseLibCommunicationSendInfo = this.PrepareSystemRequest(backupTaskModel, storedSendInfo);
					break;
				}
				if (baseLibCommunicationSendInfo == null)
				{
					if (this.taskTipTaskIds.Contains(a))
					{
						DialogService.ShowTaskTip(backupTaskModel.BackupTaskCompleteInfo.Task.TaskName, TaskTipEnum.SourceLayoutChanged);
						this.taskTipTaskIds.Remove(a);
						return false;
					}
					AppInfo.SendReport(TrackingEvent.Error, PageEvent.SourceLayoutChanged, ExecutionGuard.aup(249362891));
					DialogService.StartAsyncDialog(LanguageManager.Translate(ExecutionGuard.aup(249332904)), LanguageManager.Translate(ExecutionGuard.aup(249312246)), null, MessageLevel.Warning);
					AppLogger3.LogWarn(ExecutionGuard.aup(249333107));
					return false;
				}
			}
			else
			{
				switch (backupTaskModel.BackupTaskCompleteInfo.Task.TaskType)
				{
				case BackupType.Disk:
				{
					string backupMsgSendInfo3 = backupTaskModel?.BackupTaskCompleteInfo?.DiskTaskInfo?.BackupMsgSendInfo;
					baseLibCommunicationSendInfo = (backupMsgSendInfo3 == null) ? null : SerializableHelper.DerializeJson<BaseLibCommunicationSendInfo<DiskBackUpPipeMsgSendInfo>>(backupMsgSendInfo3);
					break;
				}
				case BackupType.System:
				{
					string backupMsgSendInfo4 = backupTaskModel?.BackupTaskCompleteInfo?.SystemTaskInfo?.BackupMsgSendInfo;
					baseLibCommunicationSendInfo = (backupMsgSendInfo4 == null) ? null : SerializableHelper.DerializeJson<BaseLibCommunicationSendInfo<DiskBackUpPipeMsgSendInfo>>(backupMsgSendInfo4);
					break;
				}
				}
			}
			if (baseLibCommunicationSendInfo == null)
			{
				AppLogger3.LogWarn("[BackupTaskList] [ExcuteTaskModel]: no send info for task " + a);
				return false;
			}
			// The model is marked Running and its counters are cleared before the pipe command is
			// sent, so the list shows the new state even if sending then returns false.
			this.StartBaseLibrary();
			backupTaskModel.BackupTaskExcuteType = TaskStatus2.Running;
			backupTaskModel.Progress = 0;
			backupTaskModel.BackupedSize = 0L;
			backupTaskModel.ElapsedTime = TimeSpan.Zero;
			backupTaskModel.Backup_Guid = baseLibCommunicationSendInfo?.Data?.Backup_guid;
			this.RefreshBackupTaskList();
			this.UpdateTaskComboxStatus();
			AppLogger3.LogInfo(string.Format(ExecutionGuard.aup(249333050), a));
			if (baseLibCommunicationSendInfo != null)
			{
				long num = AutoClearHelper.CreateAutoClearPath(a, baseLibCommunicationSendInfo.Data.Base_backup_file_path, 1);
				// Adds or overwrites, so restarting the same task id keeps only the newest
				// auto-clear id.
				if (!this.taskBackupIds.ContainsKey(a))
				{
					this.taskBackupIds.Add(a, num);
				}
				else
				{
					this.taskBackupIds[a] = num;
				}
				backupTaskModel.Backup_Guid = baseLibCommunicationSendInfo.Data.Backup_guid;
				// With e set, the id is queued in pendingTaskIds instead of reporting the result
				// now. Retry always passes false.
				if (!e)
				{
					switch (backupTaskModel.BackupTaskCompleteInfo.Task.TaskType)
					{
					case BackupType.Disk:
						BackupReports.ReportDiskBackupResult(baseLibCommunicationSendInfo, backupTaskModel);
						break;
					case BackupType.System:
						BackupReports.ReportDiskBackupResult(baseLibCommunicationSendInfo, backupTaskModel);
						break;
					}
				}
				else
				{
					if (!this.pendingTaskIds.Contains(a))
					{
						this.pendingTaskIds.Add(a);
					}
				}
				result = SharedMemoryPipeClient.GetInstance().SendSucceeded<DiskBackUpPipeMsgSendInfo>(baseLibCommunicationSendInfo);
			}
			else
			{
				result = false;
			}
		}
		catch (Exception ex)
		{
			AppLogger3.LogError("[BackupTaskList] [ExcuteTaskModel]: " + ex.Message);
			result = false;
		}
		return result;
	}

	/// <summary>
	/// Rebuilds a stored disk request for a new run: new backup and session guids, the start
	/// command. A request without data gives null.
	/// </summary>
	private BaseLibCommunicationSendInfo<DiskBackUpPipeMsgSendInfo> PrepareDiskRequest(BackupTaskModel task, BaseLibCommunicationSendInfo<DiskBackUpPipeMsgSendInfo> stored)
	{
		if (stored?.Data == null)
		{
			return null;
		}
		stored.Control_cmd = ControlCommand.Start;
		stored.Data.Backup_guid = Guid.NewGuid().ToString();
		stored.Data.Session_guid = Guid.NewGuid().ToString();
		return stored;
	}

	/// <summary>
	/// As PrepareDiskRequest for a system request; one whose disk list is missing or empty gives null.
	/// </summary>
	private BaseLibCommunicationSendInfo<DiskBackUpPipeMsgSendInfo> PrepareSystemRequest(BackupTaskModel task, BaseLibCommunicationSendInfo<DiskBackUpPipeMsgSendInfo> stored)
	{
		if (stored?.Data?.Disk_infos == null || stored.Data.Disk_infos.Count == 0)
		{
			return null;
		}
		return this.PrepareDiskRequest(task, stored);
	}

	/// <summary>
	/// The argument of TaskListOrLogCommand that shows the logs; the task list's view binds it.
	/// </summary>
	public static readonly string BackupLogViewKey = ExecutionGuard.aup(249333205);

	private void SetBackupLogFlag(object a)
	{
		string text = a as string;
		if (text != null)
		{
			// IsBackupLog is true only for this exact string. Any other string turns logging off,
			// and a non-string argument changes nothing.
			this.IsBackupLog = (text == ExecutionGuard.aup(249333205));
			// Reported on every change, both on and off.
			AppInfo.SendReport(TrackingEvent.Settings, PageEvent.BackupLogSetting, ExecutionGuard.aup(249323360));
			bool isBackupLog = this.IsBackupLog;
			if (isBackupLog)
			{
				this.RefreshLogs();
			}
		}
	}

	private void RetryOrResetTask(object a)
	{
		try
		{
			BackupTaskModel backupTaskModel = a as BackupTaskModel;
			if (backupTaskModel == null)
			{
				AppLogger3.LogError("[BackupTaskList] [BtnBackupTaskOperation_PreventBackgroundCancelClick]: a is not an BackupTaskModel type");
				return;
			}
			if (backupTaskModel.BackupTaskCompleteInfo?.Task == null)
			{
				AppLogger3.LogError(ExecutionGuard.aup(249333195));
				return;
			}
			AppLogger3.LogInfo(string.Format(ExecutionGuard.aup(249333148), backupTaskModel.BackupTaskCompleteInfo.Task.TaskId, backupTaskModel.BackupTaskCompleteInfo.Task.TaskName));
			switch (backupTaskModel.BackupTaskCompleteInfo.Task.TaskType)
			{
			case BackupType.Disk:
				BackupReports.ReportDiskBackupStatus(backupTaskModel);
				break;
			case BackupType.System:
				BackupReports.ReportSuccessAge(backupTaskModel);
				break;
			}
			// Declining still sends a retry report, using a different value from the one sent when
			// accepting.
			if (DialogService.ShowSyncBoolDialog(LanguageManager.Translate(ExecutionGuard.aup(249333366)), LanguageManager.Translate(ExecutionGuard.aup(249312246)), LanguageManager.Translate(ExecutionGuard.aup(249326176)), MessageLevel.Warning))
			{
				switch (backupTaskModel.BackupTaskCompleteInfo.Task.TaskType)
				{
				case BackupType.Disk:
					AppInfo.SendReport(TrackingEvent.Backup, PageEvent.DiskBackupRetry, ExecutionGuard.aup(249363626));
					break;
				case BackupType.System:
					AppInfo.SendReport(TrackingEvent.Backup, PageEvent.SystemBackupRetry, ExecutionGuard.aup(249363626));
					break;
				}
				TaskStatus2 backupTaskExcuteType = backupTaskModel.BackupTaskExcuteType;
				// Only Failed or Cancelled tasks are reset to Ready with cleared progress, size,
				// time and error. Other states go to StartBackupTask unchanged.
				if (backupTaskModel.BackupTaskExcuteType == TaskStatus2.Failed || backupTaskModel.BackupTaskExcuteType == TaskStatus2.Cancelled)
				{
					AppLogger3.LogInfo(string.Format(ExecutionGuard.aup(249333335), backupTaskExcuteType));
					backupTaskModel.BackupTaskExcuteType = TaskStatus2.Ready;
					backupTaskModel.Progress = 0;
					backupTaskModel.BackupedSize = 0L;
					backupTaskModel.ResetTimeInfo();
					backupTaskModel.FailedResult = ErrorCode.None;
				}
				// On a refused start the state captured before the reset is restored, so a failed
				// retry does not leave the task shown as Ready.
				if (!this.StartBackupTask(backupTaskModel.BackupTaskCompleteInfo.Task.TaskId, false))
				{
					AppLogger3.LogWarn(string.Format(ExecutionGuard.aup(249333290), backupTaskExcuteType));
					backupTaskModel.BackupTaskExcuteType = backupTaskExcuteType;
				}
				return;
			}
			AppLogger3.LogInfo(ExecutionGuard.aup(249333475));
			switch (backupTaskModel.BackupTaskCompleteInfo.Task.TaskType)
			{
			case BackupType.Disk:
				AppInfo.SendReport(TrackingEvent.Backup, PageEvent.DiskBackupRetry, ExecutionGuard.aup(249363702));
				break;
			case BackupType.System:
				AppInfo.SendReport(TrackingEvent.Backup, PageEvent.SystemBackupRetry, ExecutionGuard.aup(249363702));
				break;
			}
		}
		catch (Exception ex)
		{
			AppLogger3.LogError("[BackupTaskList] [BtnBackupTaskOperation_PreventBackgroundCancelClick]: " + ex.Message);
		}
	}

	public void StopBackupTask(object a)
	{
		try
		{
			if (!DialogService.ShowSyncBoolDialog(LanguageManager.Translate(ExecutionGuard.aup(249333589)), LanguageManager.Translate(ExecutionGuard.aup(249312246)), LanguageManager.Translate(ExecutionGuard.aup(249326176)), MessageLevel.Warning))
			{
				AppLogger3.LogInfo("[BackupTaskList] [BtnBackupTaskOperation_BackgroundRenewClick]: 取消备份任务");
				return;
			}
			BackupTaskModel model = a as BackupTaskModel;
			if (model == null)
			{
				AppLogger3.LogError("[BackupTaskList] [BtnBackupTaskOperation_BackgroundRenewClick]: a is not an BackupTaskModel type");
				return;
			}
			BackupStopContext context = new BackupStopContext();
			context.Owner = this;
			if (string.IsNullOrEmpty(model.Backup_Guid))
			{
				AppLogger3.LogError("[TaskManager] [BtnBackupTaskOperation_BackgroundRenewClick]: model.Backup_Guid没有值");
				return;
			}
			AppLogger3.LogInfo("[BackupTaskList] [BtnBackupTaskOperation_BackgroundRenewClick]: 处理对应的备份任务," + model.Backup_Guid);
			// The loading indicator is raised here, after the guid check, so the earlier returns
			// need not clear it. Every later path must send false unless the stop action runs.
			Messenger.Default.Send<bool>(true, MsgType.Load);
			context.StopInfo = new BaseLibCommunicationSendInfo<StopMessage>
			{
				Request_cmd = 1,
				Control_cmd = ControlCommand.TaskControl,
				Module_id = BackupScenario.BackUpAndRestore,
				Has_data = true
			};
			StopMessage stopMessage = new StopMessage
			{
				Backup_guid = model.Backup_Guid,
				Trigger_control = 2
			};
			string value3 = SerializableHelper.SerializeJsonCaseName(stopMessage);
			// Data_size is the byte count of the serialized JSON in the system default ANSI code
			// page, not the character count.
			context.StopInfo.Data_size = Encoding.Default.GetByteCount(value3);
			context.StopInfo.Data = stopMessage;
			Thread.Sleep(200);
			// A stop is sent only for a Running task. Otherwise the loading indicator is cleared
			// and nothing is sent.
			if (model.BackupTaskExcuteType == TaskStatus2.Running)
			{
				// Trigger_control 2 here versus 3 in ResumeBackupTask is the only field that
				// differs between the two messages.
				Task.Run(new Action(context.SendStop));
			}
			else
			{
				Messenger.Default.Send<bool>(false, MsgType.Load);
			}
			AppLogger3.LogInfo("[BackupTaskList] [BtnBackupTaskOperation_BackgroundRenewClick]: 后台续做的备份任务," + model.Backup_Guid);
		}
		catch (Exception ex)
		{
			AppLogger3.LogError("[BackupTaskList] [BtnBackupTaskOperation_BackgroundRenewClick]: " + ex.Message);
			Messenger.Default.Send<bool>(false, MsgType.Load);
		}
	}

	public void ResumeBackupTask(object a)
	{
		try
		{
			BackupTaskModel model = a as BackupTaskModel;
			if (model == null)
			{
				AppLogger3.LogError("[BackupTaskList] [BtnBackupTaskOperation_BackgroundSuspendClick]: a is not an BackupTaskModel type");
				return;
			}
			BackupResumeContext context = new BackupResumeContext();
			context.Owner = this;
			if (string.IsNullOrEmpty(model.Backup_Guid))
			{
				AppLogger3.LogError("[TaskManager] [BtnBackupTaskOperation_BackgroundSuspendClick]: model.Backup_Guid没有值");
				return;
			}
			AppLogger3.LogInfo("[BackupTaskList] [BtnBackupTaskOperation_BackgroundSuspendClick]: 向activeWinPid窗口发送" + model.Backup_Guid);
			context.StopInfo = new BaseLibCommunicationSendInfo<StopMessage>
			{
				Request_cmd = 1,
				Control_cmd = ControlCommand.TaskControl,
				Module_id = BackupScenario.BackUpAndRestore,
				Has_data = true
			};
			StopMessage stopMessage = new StopMessage
			{
				Backup_guid = model.Backup_Guid,
				Trigger_control = 3
			};
			string value3 = SerializableHelper.SerializeJsonCaseName(stopMessage);
			context.StopInfo.Data_size = Encoding.Default.GetByteCount(value3);
			context.StopInfo.Data = stopMessage;
			// A resume is sent only for a Paused task. Unlike stop, there is no confirmation
			// dialog and no loading indicator is raised first.
			if (model.BackupTaskExcuteType == TaskStatus2.Paused)
			{
				Task.Run(new Action(context.SendResume));
			}
			else
			{
				Messenger.Default.Send<bool>(false, MsgType.Load);
			}
		}
		catch (Exception ex)
		{
			AppLogger3.LogError("[BackupTaskList] [BtnBackupTaskOperation_BackgroundSuspendClick]: " + ex.Message);
		}
	}
}
