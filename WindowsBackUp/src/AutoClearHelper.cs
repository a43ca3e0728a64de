using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using WindowsBackUp.Manager;
using WindowsBackUp.Models.BackupBindingData;
using WindowsBackUp.Models.BackupDataBase;

public static class AutoClearHelper
{
	public static void NotifyAutoClearErrors()
	{
		// This blocks on the async call and hands every clear record stored as an error back to
		// the worker.
		List<AutoClearPathInfo> list = BackupDataAccessHelper.Instance.GetAutoClearPathErrorInfoAsync().GetAwaiter().GetResult();
		if (list != null && CollectionHelpers.HasItems(list))
		{
			AutoClearWorker.GetInstance().ScheduleAutoClear(list);
		}
	}

	/// <summary>
	/// A new record starts with Clear_States 0 and IsDeleted 0, and this returns the id assigned by
	/// the store.
	/// </summary>
	public static long CreateAutoClearPath(long taskId, string backupPath, int deletedType)
	{
		AutoClearPathInfo value = new AutoClearPathInfo
		{
			TaskId = taskId,
			Deleted_Dir_Path = backupPath,
			Clear_States = 0,
			Clear_Type = deletedType,
			IsDeleted = 0
		};
		return BackupDataAccessHelper.Instance.CreateAutoClearPathInfoAsync(value).GetAwaiter().GetResult();
	}

	public static void HandleTaskCompletion(bool isSuccess, BackupTaskModel task, Dictionary<long, long> autoClearIdDic)
	{
		long taskId = task.BackupTaskCompleteInfo.Task.TaskId;
		if (!autoClearIdDic.TryGetValue(taskId, out long value))
		{
			value = -1L;
		}
		if (isSuccess)
		{
			if (value >= 0)
			{
				BackupDataAccessHelper.Instance.UpdateAutoClearSuccessDataAsync(value).ConfigureAwait(continueOnCapturedContext: false).GetAwaiter()
					.GetResult();
			}
			TaskExecutePlanInfo taskExecutePlanInfo = BackupDataAccessHelper.Instance.GetTaskExecutePlanByTaskIdAsync(taskId).ConfigureAwait(continueOnCapturedContext: false).GetAwaiter()
				.GetResult();
			if (taskExecutePlanInfo == null || !taskExecutePlanInfo.IsOpenAutoClean)
			{
				return;
			}
			List<SuccessDocument> list = BackupDataAccessHelper.Instance.GetSuccessDocumentsByTaskIdAsync(taskId).ConfigureAwait(continueOnCapturedContext: false).GetAwaiter()
				.GetResult();
			// Nothing is removed when auto clean is off or the success count does not exceed
			// CleanRetainMaxCount.
			if (list == null || !CollectionHelpers.HasItems(list) || taskExecutePlanInfo.CleanRetainMaxCount >= list.Count())
			{
				return;
			}
			// Oldest first by Archive_Id; with 7 documents and CleanRetainMaxCount 5, the two
			// lowest ids are removed.
			list = list.OrderBy((SuccessDocument a) => a.Archive_Id).ToList();
			IEnumerable<SuccessDocument> enumerable = list.Take(list.Count() - taskExecutePlanInfo.CleanRetainMaxCount);
			List<AutoClearPathInfo> list2 = new List<AutoClearPathInfo>();
			foreach (SuccessDocument item in enumerable)
			{
				item.IsDeleted = 1;
				BackupDataAccessHelper.Instance.UpdateSuccessDocumentAsync(item).ConfigureAwait(false).GetAwaiter().GetResult();
				long num = 0L;
				string filePath = item.FilePath;
				// The size is logged as 0 when the file is already gone.
				if (File.Exists(filePath))
				{
					num = new FileInfo(filePath).Length;
				}
				BackupLogManager.Instance.AddDeleteDocumentSuccessLogAsync(taskId, item.Archive_Id, item.FilePath, num).ConfigureAwait(continueOnCapturedContext: false).GetAwaiter();
				AutoClearPathInfo autoClearPathInfo = new AutoClearPathInfo
				{
					TaskId = taskId,
					Deleted_Dir_Path = Path.GetDirectoryName(item.FilePath),
					Clear_States = 0,
					Clear_Type = 0,
					IsDeleted = 0
				};
				long num2 = BackupDataAccessHelper.Instance.CreateAutoClearPathInfoAsync(autoClearPathInfo).ConfigureAwait(continueOnCapturedContext: false).GetAwaiter()
					.GetResult();
				// The stored id is attached so the worker can update that record.
				autoClearPathInfo.Id = num2;
				list2.Add(autoClearPathInfo);
			}
			AutoClearWorker.GetInstance().ScheduleAutoClear(list2);
		}
		else if (value >= 0)
		{
			AutoClearPathInfo autoClearPathErrorInfoByIdAsync = BackupDataAccessHelper.Instance.GetAutoClearPathErrorInfoByIdAsync(value).ConfigureAwait(continueOnCapturedContext: false).GetAwaiter()
				.GetResult();
			// On failure, the clear record for this task is handed to the worker again.
			AutoClearWorker.GetInstance().ScheduleAutoClear(new List<AutoClearPathInfo> { autoClearPathErrorInfoByIdAsync });
		}
	}
}
