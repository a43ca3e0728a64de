#nullable disable warnings
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using NLog;
using WindowsBackUp.Models.BackupDataBase;
using WindowsBackUp.Models.Enums;

namespace WindowsBackUp.Manager
{
	public sealed partial class BackupDataAccessHelper : IDisposable
	{
		/// <summary>
		/// Returns null when the job does not exist, and then runs no further queries. Only System,
		/// Files and Disk jobs get type-specific details, so other types leave all three detail
		/// fields null.
		/// </summary>
		public async Task<TaskCompleteInfo> QueryByTaskIdAsync(long taskId)
		{
			BackupTask backupTask = await GetBackupTaskAsync(taskId);
			TaskCompleteInfo taskCompleteInfo;
			if (backupTask == null)
			{
				taskCompleteInfo = null;
			}
			else
			{
				taskCompleteInfo = new TaskCompleteInfo();
				taskCompleteInfo.Task = backupTask;
				List<SuccessDocument> successDocuments = await GetSuccessDocumentsByTaskIdAsync(taskId);
				taskCompleteInfo.SuccessDocuments = successDocuments;
				List<BackupTaskLogInfo> taskLogs = await GetTaskLogsAsync(taskId);
				taskCompleteInfo.TaskLogs = taskLogs;
				switch (backupTask.TaskType)
				{
				case BackupType.System:
					BackupSystemTaskInfo systemTaskInfo = await GetSystemTaskInfoAsync(taskId);
					taskCompleteInfo.SystemTaskInfo = systemTaskInfo;
					break;
				case BackupType.Files:
					BackupFileTaskInfo fileTaskInfo = await GetFileTaskInfoAsync(taskId);
					taskCompleteInfo.FileTaskInfo = fileTaskInfo;
					break;
				case BackupType.Disk:
					BackupDiskOrPartInfo diskTaskInfo = await GetDiskTaskInfoAsync(taskId);
					taskCompleteInfo.DiskTaskInfo = diskTaskInfo;
					break;
				}
				TaskExecutePlanInfo taskPlanInfo = await GetTaskExecutePlanByTaskIdAsync(taskId);
				taskCompleteInfo.TaskPlanInfo = taskPlanInfo;
			}
			return taskCompleteInfo;
		}

		/// <summary>
		/// Newest entries first, at most count rows (50 by default).
		/// </summary>
		public async Task<List<BackupTaskLogInfo>> GetTaskLogsAsync(long taskId, long count = 50L)
		{
			string query = "\r\n                SELECT * FROM TaskLogs \r\n                WHERE TaskId = @TaskId \r\n                ORDER BY LogTimestamp DESC\r\n                LIMIT @Count";
			return (from DataRow row in (await _dbManager.ExecuteQueryAsync(query, new SQLiteParameter("@TaskId", taskId), new SQLiteParameter("@Count", count))).Rows
			select row).Select(MapToTaskLogInfo).ToList();
		}

		public async Task<long> AddOrUpdateBackupDiskOrPartInfoAsync(BackupDiskOrPartInfo backupDiskOrPartInfo)
		{
			// A disk row is the BackupTaskInfos row with TaskType 3. When one exists for this
			// task, it is updated in place and its Extra value is returned; otherwise a new row is
			// inserted and the insert's result is returned.
			object partId = await _dbManager.ExecuteScalarAsync("\r\n                SELECT Extra from BackupTaskInfos \r\n                WHERE TaskId = @TaskId and TaskType = 3 ", new SQLiteParameter("@TaskId", backupDiskOrPartInfo.TaskId));
			if (partId != null)
			{
				await _dbManager.UpdateAsync("BackupTaskInfos", new Dictionary<string, object>
				{
					{ "TotalItemSize", backupDiskOrPartInfo.TotalItemSize },
					{ "TotalSelectCount", backupDiskOrPartInfo.TotalSelectCount },
					{ "TargetDirPath", backupDiskOrPartInfo.TargetDirPath },
					{ "BackupMsgSendInfo", backupDiskOrPartInfo.BackupMsgSendInfo }
				}, "TaskId = @TaskId and TaskType = 3", new SQLiteParameter("@TaskId", backupDiskOrPartInfo.TaskId));
				return Convert.ToInt64(partId);
			}
			return await _dbManager.InsertAsync("BackupTaskInfos", new Dictionary<string, object>
			{
				{ "TaskId", backupDiskOrPartInfo.TaskId },
				{ "TaskType", 3 },
				{ "TotalItemSize", backupDiskOrPartInfo.TotalItemSize },
				{ "TotalSelectCount", backupDiskOrPartInfo.TotalSelectCount },
				{ "TargetDirPath", backupDiskOrPartInfo.TargetDirPath },
				{ "BackupMsgSendInfo", backupDiskOrPartInfo.BackupMsgSendInfo }
			});
		}

		/// <summary>
		/// Returns the next free job number, not the current maximum: a largest TaskId of 41 gives
		/// 42. An empty table (MAX gives NULL) and any query error both give 0.
		/// </summary>
		public async Task<long> GetMaxTaskIdAsync()
		{
			try
			{
				object obj = await _dbManager.ExecuteScalarAsync("SELECT Max(TaskId) FROM BackupTasks");
				if (obj != null && obj != DBNull.Value)
				{
					return Convert.ToInt64(obj) + 1;
				}
				return 0L;
			}
			catch (Exception)
			{
				return 0L;
			}
		}

		public async Task<List<TaskExecutePlanInfo>> GetAllTaskExecutePlanAsync()
		{
			return (await _dbManager.ExecuteQueryAsync("SELECT * FROM TaskExecutePlan")).Rows.Cast<DataRow>().Select(MapToTaskExecutePlan).ToList();
		}

		/// <summary>
		/// Only ever enables a schedule. Returns true when at least one row was changed.
		/// </summary>
		public async Task<bool> UpdateTaskExecutePlanEnableStatusByPlanIdAsync(long id)
		{
			Dictionary<string, object> values = new Dictionary<string, object>
			{
				{ "IsEnable", 1 }
			};
			return await _dbManager.UpdateAsync("TaskExecutePlan", values, "Id = @PlanId", new SQLiteParameter("@PlanId", id)) > 0;
		}

		/// <summary>
		/// Returns false when no pending start-up run has this id.
		/// </summary>
		public async Task<bool> DelNeedExecuteOnStartAsync(long id)
		{
			return await _dbManager.DeleteAsync("AttachedExecutePlan", "Id = @Id", new SQLiteParameter("@Id", id)) > 0;
		}
	}
}
