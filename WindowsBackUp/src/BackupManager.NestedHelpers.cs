/*
 * Holds the nested helper types that the backup manager uses to pause or stop running jobs, reload
 * task plans, match tasks and partitions, and keep the job list in step with stored jobs, plus a
 * few standalone helpers. The stop paths lock the owner's syncLock and wait until no other cancel
 * or refresh is under way. They then set isCancelRequested, send a StopMessage through
 * SharedMemoryPipeClient and post the result to the UI thread with DispatcherHelper. The small
 * holder classes carry the state each deferred action needs. TypeMatcher scores how closely two
 * types match, ObjectValue wraps a nullable value-type box, and ArrayFieldInitializer forwards to
 * RuntimeHelpers.InitializeArray.
 */
using AppGlobals = WindowsBackUp.Views;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using TS.MvvmLight.Threading;
using WindowsBackUp.Helper;
using WindowsBackUp.Manager;
using WindowsBackUp.Models;
using WindowsBackUp.Models.BackupBindingData;
using WindowsBackUp.Models.BackupDataBase;
using WindowsBackUp.Models.PageInvokeParameter;
using WindowsBackUp.Models.PipeMsgModels;

public sealed partial class BackupManager : ViewModelBase2
{
	/// <summary>
	/// Static delegate slots grouped by the model type they test or measure; among its members,
	/// this declaration initializes only Instance.
	/// </summary>
	[Serializable]
	private sealed class DelegateCache
	{
		public static Func<BackupTaskModel, bool> IsEnabledTask;

		public static Func<BackupTaskModel, long> TaskSizeOf;

		public static Func<BackupTask, bool> IsValidBackupTask;

		public static Func<BackupTaskModel, bool> HasTargetDisk;

		public static Func<DiskInfo, bool> IsDiskAvailable;

		public static Func<List<string>, IEnumerable<string>> FlattenPaths;

		public static Func<string, bool> IsNonEmptyPath;

		public static Func<List<string>, List<string>> CopyPathList;

		public static Func<BackupTaskModel, bool> HasSourcePaths;

		public static Func<BackupTaskModel, bool> IsScheduled;

		public static Func<BackupTaskModel, bool> IsRunnable;

		public static Func<BackupTaskModel, bool> IsIncremental;

		public static Func<string, bool> IsPathValid;

		public static Func<BackupTaskModel, bool> HasFilter;

		public static Func<BackupTaskModel, bool> IsCompressed;

		public static Func<BackupTaskModel, bool> IsEncrypted;

		public static Func<BackupTaskModel, bool> IsLocked;

		public static Func<BackupTaskModel, bool> IsFailed;

		public static Func<BackupTaskModel, bool> IsCompleted;

		public static Func<BackupTaskModel, long> TaskTotalBytes;

		public static Func<BackupTaskModel, long> TaskCopiedBytes;

		public static Func<BackupTaskModel, bool> HasPendingChanges;

		public static Func<BackupTaskModel, bool> IsRetryable;

		public static Func<BackupTaskModel, bool> IsVerified;

		public static Func<BackupTaskModel, bool> IsPaused;

		public static Func<BackupTaskModel, bool> IsCancelled;

		public static Func<BackupTaskModel, bool> IsQueued;

		public static Func<BackupTaskModel, bool> IsActive;

		public static Func<BackupTask, bool> IsTaskFinished;

		public static Func<BackupLogTaskInfo, bool> IsLogTaskMatch;

		public static Func<BackupLogTaskInfo, DateTime> LogTaskTime;

		public static Func<BackupLogModel, bool> IsLogEntryValid;

		public static Func<BackupLogModel, long> LogEntryBytes;

		public static Func<BackupLogModel, long> LogEntrySize;

		public static Func<BackupTaskModel, bool> HasTaskSchedule;

		public static Func<BackupTaskModel, bool> IsTaskRunning;

		public static Func<BackupTaskModel, bool> IsTaskStopped;

		public static Func<BackupTaskModel, bool> IsTaskSuspended;

		public static Func<BackupTaskModel, bool> IsTaskDeleted;

		public static Func<BackupTaskModel, bool> IsTaskDue;

		public static Func<PartitionInfo, bool> IsPartitionSelected;

		public static Func<PartitionInfo, Pair<long, long>> PartitionRange;

		public static Func<PartitionInfo, bool> IsPartitionMounted;

		public static Func<PartitionInfo, Triple<long, long, long>> PartitionExtent;

		public static Func<DiskInfo, bool> IsDiskSystem;

		public static Func<PartitionInfo, bool> IsPartitionBootable;

		public static Func<PartitionInfo, bool> IsPartitionWritable;

		public static Func<PartitionInfo, Triple<long, long, long>> PartitionSpan;

		public static Func<BackupTask, bool> HasRecentSuccess;

		public static Func<BackupTask, bool> IsSuccessfulTask;

		public static Func<BackupTask, long?> TaskLastRunTime;

		public static Func<SuccessDocument, long> SuccessDocumentSize;

		public static readonly BackupManager.DelegateCache Instance = new BackupManager.DelegateCache();
	}

	private sealed class TaskIdContext
	{
		public long ExpectedTaskId;

		/// <summary>
		/// Matches a task by the id in its BackupTaskCompleteInfo; a missing complete-info or inner
		/// Task never matches.
		/// </summary>
		internal bool MatchesTaskId(BackupTaskModel model)
		{
			TaskCompleteInfo backupTaskCompleteInfo = model.BackupTaskCompleteInfo;
			if (backupTaskCompleteInfo == null)
			{
				return false;
			}
			long? taskId = backupTaskCompleteInfo.Task?.TaskId;
			// The HasValue test stops a null TaskId from matching: with ExpectedTaskId 0,
			// GetValueOrDefault gives 0 and the equality alone would be true, but HasValue is
			// false, so the result is false.
			return taskId.GetValueOrDefault() == this.ExpectedTaskId & taskId.HasValue;
		}
	}

	private sealed class PartitionOffsetMatcher2
	{
		public BackPartitionInfo BackPartition;

		/// <summary>
		/// Only the first two items are compared, against Offset and Total_size; the third item is
		/// ignored, so (1048576, 500, 7) matches a partition with Offset 1048576 and Total_size
		/// 500.
		/// </summary>
		internal bool MatchesPartition(Triple<long, long, long> partition)
		{
			if (partition.Item1() != this.BackPartition.Offset)
			{
				return false;
			}
			return partition.Item2() == this.BackPartition.Total_size;
		}
	}

	private sealed class SortedTaskContext
	{
		public List<BackupTaskModel> CurrentTasks;

		public List<BackupTaskModel> NewTasks;

		public BackupManager Owner;

		/// <summary>
		/// The Owner's list is cleared and rebuilt only when its order or members differ from
		/// CurrentTasks, so an already matching list is left alone; ReplaceExecutingTasks with
		/// NewTasks runs in both cases.
		/// </summary>
		internal void SyncBackupTasks()
		{
			if (!Enumerable.SequenceEqual<BackupTaskModel>(this.Owner.BackupTasks, this.CurrentTasks))
			{
				this.Owner.BackupTasks.Clear();
				foreach (BackupTaskModel backupTaskModel in this.CurrentTasks)
				{
					this.Owner.BackupTasks.Add(backupTaskModel);
				}
			}
			this.Owner.ReplaceExecutingTasks(this.NewTasks);
		}
	}

	private sealed class DispatchContext
	{
		public BackupManager Owner;

		public BaseLibCommunicationInfo<string> Info;

		/// <summary>
		/// Wraps the HandlePipeResponse call with its captured Info so it can be passed on as a
		/// parameterless action.
		/// </summary>
		internal void SendInfo()
		{
			this.Owner.HandlePipeResponse(this.Info);
		}
	}

	private sealed class PauseRunContext
	{
		public BaseLibCommunicationSendInfo<StopMessage> StopInfo;

		public BackupManager.LockedTaskHolder Holder;

		internal void StopAndSend()
		{
			// The wait happens while the lock is held, so the flag check, setting
			// isCancelRequested and the pipe send act as one step against other callers locking
			// the same syncLock.
			lock (this.Holder.LockState.syncLock)
			{
				BackupManager.PauseNotifier notifier = new BackupManager.PauseNotifier();
				notifier.Owner = this;
				// Polls every 100 ms until neither a cancel nor a refresh is flagged, then claims
				// the cancel flag before sending.
				while (this.Holder.LockState.isCancelRequested || this.Holder.LockState.isRefreshing)
				{
					Thread.Sleep(100);
				}
				this.Holder.LockState.isCancelRequested = true;
				notifier.Success = SharedMemoryPipeClient.GetInstance().SendSucceeded<StopMessage>(this.StopInfo);
				// NotifyPaused runs later on the UI thread and reads the Success value stored just
				// above.
				DispatcherHelper.AsyncRunOnUI(new Action(notifier.NotifyPaused));
			}
		}
	}

	private sealed class FileTaskStarter
	{
		public BackupFileTaskInfo FileTaskInfo;

		public BackupManager.BackupRunContext Context;

		internal Task StartFileTask()
		{
			// Requires Context.Task.BackupTaskCompleteInfo.Task to be non-null for the task name;
			// offset, send info, flag and token come unchanged from the shared BackupRunContext.
			return this.Context.Owner.RunBackupAsync(this.Context.Offset, this.Context.Task.BackupTaskCompleteInfo.Task.TaskName, this.FileTaskInfo, this.Context.SendInfo, this.Context.Flag, this.Context.Token);
		}
	}

	private sealed class BackupTaskRunner
	{
		public BackupTaskModel Task;

		internal void LoadPlan()
		{
			if (this.Task != null)
			{
				TaskCompleteInfo backupTaskCompleteInfo = this.Task.BackupTaskCompleteInfo;
				// Blocks the calling thread on the async query; ConfigureAwait(false) keeps the
				// continuation off the captured context, and GetResult rethrows the query's own
				// exception rather than an AggregateException. A null Task skips loading, but a
				// null BackupTaskCompleteInfo or inner Task would throw.
				backupTaskCompleteInfo.TaskPlanInfo = BackupDataAccessHelper.Instance.GetTaskExecutePlanByTaskIdAsync(this.Task.BackupTaskCompleteInfo.Task.TaskId).ConfigureAwait(false).GetAwaiter().GetResult();
			}
		}
	}

	private sealed class BackupStopper
	{
		public AppGlobals.TaskStatus2 CancelToken;

		public BackupManager.StopContext Context;

		internal void RunStop()
		{
			// Success starts false and Message null, so a throw before the send reports failure
			// with the exception text.
			BackupManager.ProgressNotifier notifier = new BackupManager.ProgressNotifier();
			notifier.Owner = this;
			notifier.Success = false;
			notifier.Message = null;
			try
			{
				lock (this.Context.Context.Owner.syncLock)
				{
					// Same 100 ms wait-and-claim sequence as StopAndSend, reached through
					// Context.Context.Owner.
					while (this.Context.Context.Owner.isCancelRequested || this.Context.Context.Owner.isRefreshing)
					{
						Thread.Sleep(100);
					}
					this.Context.Context.Owner.isCancelRequested = true;
					notifier.Success = SharedMemoryPipeClient.GetInstance().SendSucceeded<StopMessage>(this.Context.StopInfo);
				}
			}
			catch (Exception ex)
			{
				notifier.Message = ex.Message;
				// The log line joins resource strings with the task's Backup_Guid and the
				// exception message.
				AppLogger3.LogError(StringResources.eco(1380052405) + this.Context.Context.Task.Backup_Guid + StringResources.eco(1380052337) + ex.Message);
			}
			finally
			{
				// Runs in finally, so the UI is notified once whether the send succeeded, returned
				// false or threw.
				DispatcherHelper.AsyncRunOnUI(new Action(notifier.NotifyProgress));
			}
		}
	}

	private sealed class FileBackupResponseIdentity
	{
		/// <summary>
		/// Three independent string values with no checks; any of them may be null.
		/// </summary>
		private string backupGuid;

		private string sessionGuid;

		private string taskId;

		public string Backup_guid
		{
			get
			{
				return this.backupGuid;
			}
			set
			{
				this.backupGuid = value;
			}
		}

		public string Session_guid
		{
			get
			{
				return this.sessionGuid;
			}
			set
			{
				this.sessionGuid = value;
			}
		}

		public string Task_id
		{
			get
			{
				return this.taskId;
			}
			set
			{
				this.taskId = value;
			}
		}
	}

	/// <summary>
	/// This and the following holders only carry fields for deferred or captured work and have no
	/// behavior.
	/// </summary>
	private sealed class CommunicationInfoHolder
	{
		public BackupManager Owner;

		public BaseLibCommunicationInfo<string> Info;
	}

	private sealed class SizeHolder
	{
		public long Size;
	}

	private sealed class TaskFilterHolder
	{
		public BackupManager Owner;

		public long Size;

		public Func<BackupTaskModel, bool> Filter;
	}

	private delegate void FileHandler(BackupFileTaskInfo fileTaskInfo);

	private sealed class FileTaskHolder
	{
		public BackupFileTaskInfo FileTaskInfo;

		public BackupManager.FileHandler Handler;
	}

	private sealed class InvokeContext
	{
		public BackupSystemParamer Parameter;

		public BackupManager Owner;
	}

	private sealed class TaskContext
	{
		public BackupManager Owner;

		public BackupTaskModel Task;
	}

	private sealed class ContinueContext
	{
		public BackupTaskModel Task;

		public BackupManager Owner;
	}

	private sealed class LockedTaskHolder
	{
		public BackupTaskModel Task;

		/// <summary>
		/// The BackupManager whose syncLock, isCancelRequested and isRefreshing StopAndSend uses.
		/// </summary>
		public BackupManager LockState;
	}

	private sealed class BackupRunContext
	{
		public BackupManager Owner;

		/// <summary>
		/// Passed to RunBackupAsync as its first argument by FileTaskStarter.
		/// </summary>
		public long Offset;

		public BackupTaskModel Task;

		public BaseLibCommunicationSendInfo<FileBackUpPipeMsgSendInfo> SendInfo;

		public bool Flag;

		public AppGlobals.TaskStatus2 Token;
	}

	private sealed class StopContext
	{
		public BaseLibCommunicationSendInfo<StopMessage> StopInfo;

		/// <summary>
		/// Its Owner supplies the lock and flags for RunStop, and its Task supplies the Backup_Guid
		/// that is logged on failure.
		/// </summary>
		public BackupManager.TaskContext Context;
	}
}

internal static class TypeMatcher
{
	/// <summary>
	/// Identical types, including two nulls, give score 1. By-ref, pointer and array wrappers add
	/// nothing and take the score of their element types. For generics, matching definitions add 1
	/// plus the score of each matching argument, and a mismatched argument only leaves out its
	/// share. So Dictionary&lt;string,int&gt; against Dictionary&lt;string,long&gt; scores 1 for
	/// string plus 1 for the definition, giving 2, and still returns true.
	/// </summary>
	public static bool TryMatchTypes(Type left, Type right, out int score)
	{
		score = 0;
		if (left == right)
		{
			score = 1;
			return true;
		}
		if (left == null || right == null)
		{
			return false;
		}
		// By-ref and pointer must agree on both sides; a by-ref against a plain type fails.
		if (left.IsByRef)
		{
			return right.IsByRef && TypeMatcher.TryMatchTypes(left.GetElementType(), right.GetElementType(), out score);
		}
		if (right.IsByRef)
		{
			return false;
		}
		if (left.IsPointer)
		{
			return right.IsPointer && TypeMatcher.TryMatchTypes(left.GetElementType(), right.GetElementType(), out score);
		}
		if (right.IsPointer)
		{
			return false;
		}
		if (left.IsArray)
		{
			// Arrays also need equal rank, so int[] against int[,] fails before the element types
			// are compared.
			return right.IsArray && left.GetArrayRank() == right.GetArrayRank() && TypeMatcher.TryMatchTypes(left.GetElementType(), right.GetElementType(), out score);
		}
		if (right.IsArray)
		{
			return false;
		}
		if (left.IsGenericType != right.IsGenericType)
		{
			return false;
		}
		if (left.IsGenericType)
		{
			// Both sides are reduced to their definitions, so List<> and List<int> compare as
			// equal here.
			Type type = left.IsGenericTypeDefinition ? left : left.GetGenericTypeDefinition();
			Type type2 = right.IsGenericTypeDefinition ? right : right.GetGenericTypeDefinition();
			if (type != type2)
			{
				return false;
			}
			Type[] genericArguments = left.GetGenericArguments();
			Type[] genericArguments2 = right.GetGenericArguments();
			if (genericArguments.Length != genericArguments2.Length)
			{
				return false;
			}
			for (int i = 0; i < genericArguments.Length; i++)
			{
				int argumentScore;
				if (TypeMatcher.TryMatchTypes(genericArguments[i], genericArguments2[i], out argumentScore))
				{
					score += argumentScore;
				}
			}
		}
		else if (left != right)
		{
			return false;
		}
		score += 1;
		return true;
	}
}

// Obfuscator runtime residue that can't compile here (its pw, ValueWrapper and Compatibility types are left out or absent): left out of the build (README).
#if RESIDUE
internal static class ArrayFieldInitializer
{
	/// <summary>
	/// Bound once to RuntimeHelpers.InitializeArray, which fills an array from a field's static
	/// data.
	/// </summary>
	private static readonly ArrayFieldInitializer.InitializeArrayDelegate initializeArray = new ArrayFieldInitializer.InitializeArrayDelegate(RuntimeHelpers.InitializeArray);

	public static void InitializeStaticArray(Array array, RuntimeFieldHandle fieldHandle)
	{
		if (pw.dlv())
		{
			int metadataToken = FieldInfo.GetFieldFromHandle(fieldHandle).MetadataToken;
		}
		ArrayFieldInitializer.initializeArray(array, fieldHandle);
	}

	private delegate void InitializeArrayDelegate(Array array, RuntimeFieldHandle fieldHandle);
}

internal sealed class ObjectValue : ValueWrapper
{
	private object value;

	/// <summary>
	/// Accepts only null or a boxed value type: new ObjectValue(5) works, while new
	/// ObjectValue("x") throws ArgumentException. Kind 25 is given to the base.
	/// </summary>
	public ObjectValue(object value) : base(25)
	{
		if (value != null && !(value is ValueType))
		{
			throw new ArgumentException();
		}
		this.value = value;
	}

	public object GetValue2()
	{
		return this.value;
	}

	public void SetValue2(object value)
	{
		if (value != null && !(value is ValueType))
		{
			throw new ArgumentException();
		}
		this.value = value;
	}

	public override object GetValue()
	{
		return this.GetValue2();
	}

	public override void SetValue(object value)
	{
		this.SetValue2(value);
	}

	private static bool CanCopyFields(Type type)
	{
		// Returns false only for generic types whose namespace and name equal the
		// resource-supplied strings; every other type allows field copying in Merge.
		if (type.IsGenericType && type.Namespace == StringResources.eco(1380004332))
		{
			string name = type.Name;
			if (name == StringResources.eco(1380004255) || name == StringResources.eco(1380004234))
			{
				return false;
			}
		}
		return true;
	}

	public override ValueWrapper Merge(ValueWrapper other)
	{
		// The value type is taken from other before any branch, so it changes even when the value
		// assignment later throws.
		this.SetValueType(other.GetValueType());
		int kind = other.GetKind();
		// Kind 7 reads the value through BoolVariant's axw.
		if (kind == 7)
		{
			this.SetValue2(((BoolVariant)other).axw());
			return this;
		}
		if (kind == 25)
		{
			object source = ((ObjectValue)other).GetValue2();
			object target = this.GetValue2();
			if (target != null && source != null)
			{
				Type type = target.GetType();
				// When both sides hold boxes of the same non-primitive, non-enum type, every
				// instance field is copied into the existing target box, so anything else
				// referencing that box sees the new values; boxed ints or enums fall through to a
				// plain replace.
				if (!type.IsPrimitive && !type.IsEnum && type == source.GetType() && ObjectValue.CanCopyFields(type))
				{
					foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
					{
						field.SetValue(target, field.GetValue(source));
					}
					return this;
				}
			}
			this.SetValue2(source);
			return this;
		}
		// Other kinds go through SetValue2, so a reference-type value from other throws
		// ArgumentException.
		this.SetValue2(other.GetValue());
		return this;
	}

	public override ValueWrapper Clone()
	{
		// The clone shares the same boxed object reference, so an in-place field copy in Merge on
		// either wrapper shows in both.
		ObjectValue objectValue = new ObjectValue(this.value);
		objectValue.SetValueType(this.GetValueType());
		return objectValue;
	}
}

[AttributeUsage(AttributeTargets.Module, AllowMultiple = false, Inherited = false)]
[Compatibility]
internal sealed class ModuleTagAttribute : Attribute
{
	/// <summary>
	/// Set once by the constructor; the usage allows one instance per module and no inheritance.
	/// </summary>
	public readonly int Version;

	public ModuleTagAttribute(int version)
	{
		this.Version = version;
	}
}
#endif
