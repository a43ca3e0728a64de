/*
 * Drives a restore screen. It asks a helper process over a shared-memory pipe for one directory
 * level of an archive at a time, builds a tree of nodes from each reply, and flattens it into a
 * visible list. It also keeps a set of selected paths in step with the tri-state checkboxes. Pipe
 * replies and process-exit notices arrive through Messenger on any thread and are moved onto the
 * UI dispatcher before they touch state. A restore becomes a task in TaskStore and passes through
 * _taskQueueManager, which decides whether it is sent now or waits. When a task finishes, any
 * tasks it releases are started, a result log is written once, and a toast or the failure list is
 * shown.
 */
using CommonRegister.Helpers;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using TS.MvvmLight.Command;
using TS.MvvmLight.Messaging;
using WindowsBackUp.Helper;
using WindowsBackUp.Manager;
using WindowsBackUp.Models.Enums;
using WindowsBackUp.Models.PipeMsgModels;
using WindowsBackUp.Views;

public sealed partial class RestoreViewModel2 : BaseViewModel
{
	/// <summary>
	/// Selected archive paths. RebuildSelection regenerates this set from ticked nodes but keeps
	/// paths that are not in the loaded tree, so picks inside collapsed or unloaded folders survive
	/// a reload.
	/// </summary>
	private readonly ExcludedPathSet _selection = new ExcludedPathSet();
	/// <summary>
	/// Staging store for preview queries; its first item is the query in progress, which
	/// OnPreviewNotifyError inspects.
	/// </summary>
	private readonly TwoSlotStore _previewQueue = new TwoSlotStore();
	private readonly TaskList2 _taskListModel = new TaskList2();
	private readonly ObservableCollection<FileTreeNode> _previewEntries = new ObservableCollection<FileTreeNode>();
	private readonly ObservableCollection<FileTreeNode> _visiblePreviewEntries = new ObservableCollection<FileTreeNode>();
	/// <summary>
	/// Decides which restore tasks may be sent now (committed) and which wait (pending), through
	/// TryEnqueue, TryPromote, TryCancel and Release.
	/// </summary>
	private readonly StagingCache _taskQueueManager = new StagingCache();
	/// <summary>
	/// Ids of tasks whose result log is still owed; WriteRestoreResultLog logs only when it removes
	/// an id from here, so each id is logged at most once.
	/// </summary>
	private readonly HashSet<string> _orphanTaskIds = new HashSet<string>(StringComparer.Ordinal);
	/// <summary>
	/// Keeps tasks by id after they leave TaskStore so late completion messages still match through
	/// FindTaskForProgress; an entry is dropped once its result log is written.
	/// </summary>
	private readonly Dictionary<string, BackupTask2> _taskCache = new Dictionary<string, BackupTask2>(StringComparer.Ordinal);
	private bool _isPreviewPending;
	private string _previewBackupFilePath;
	private string _restoreDirectory;
	private string _previewStatus = Localizer.GetString("Restore_Preview_DefaultStatus");
	/// <summary>
	/// Header checkbox state: true when all roots are ticked, false when none are, null when mixed.
	/// </summary>
	private bool? _areAllPreviewEntriesSelected = false;
	private ArchiveSource _previewBackupType = ArchiveSource.Else;
	private bool _isTaskListOpen;
	private bool _isFailureListOpen;
	private BackupTask2 _selectedFailureTask;
	private bool _isRestoreToastVisible;
	private string _restoreToastText;
	private FileRestoreToastType _restoreToastType;
	private DispatcherTimer _toastTimer;
	/// <summary>
	/// Size and count hints from UpdatePreviewSource, copied into every task created afterwards;
	/// BeginPreview passes zero for both.
	/// </summary>
	private long _previewBaseFileCount;
	private long _previewBaseTotalSize;
	/// <summary>
	/// Exists only while a root preview in Else mode is being reported; _importReportSize
	/// identifies which preview item the report belongs to.
	/// </summary>
	private ResultReporter _importReporter;
	private long _importReportSize;

	public RestoreViewModel2()
	{
		QueryPreviewRootCommand = new DelegateCommand(QueryPreviewRoot);
		TogglePreviewEntryCommand = new DelegateCommand<FileTreeNode>(TogglePreviewEntry);
		StartRestoreCommand = new DelegateCommand(StartRestore);
		SelectRestoreDirectoryCommand = new DelegateCommand(SelectRestoreDirectory);
		PauseRestoreTaskCommand = new DelegateCommand<BackupTask2>(PauseRestoreTask);
		ContinueRestoreTaskCommand = new DelegateCommand<BackupTask2>(ContinueRestoreTask);
		CancelRestoreTaskCommand = new DelegateCommand<BackupTask2>(CancelRestoreTask);
		CloseRestoreTaskCommand = new DelegateCommand<BackupTask2>(CloseRestoreTask);
		ToggleTaskListCommand = new DelegateCommand(ToggleTaskList);
		ShowFailureListCommand = new DelegateCommand<BackupTask2>(ShowFailureList);
		CloseFailureListCommand = new DelegateCommand(CloseFailureList);
		// Adding the preview selection to the restore list runs exactly the same command as
		// StartRestore.
		AddPreviewSelectionToRestoreCommand = StartRestoreCommand;
		// The BackUpAndRestore token limits both handlers to messages sent with that token.
		Messenger.Default.Register<BaseLibCommunicationInfo<string>>(this, BackupScenario.BackUpAndRestore, OnFilePreviewPipeMsgReceived, true);
		Messenger.Default.Register<ProcessExitMessage>(this, BackupScenario.BackUpAndRestore, OnPreviewNotifyError, true);
	}

	public ObservableCollection<FileTreeNode> PreviewEntries => _previewEntries;

	public ObservableCollection<FileTreeNode> VisiblePreviewEntries => _visiblePreviewEntries;

	public TaskList2 TaskStore => _taskListModel;

	public ObservableCollection<BackupTask2> RestoreTasks => TaskStore.Tasks;

	public int RestoreActiveTaskCount => _taskQueueManager.CommittedCount();

	public int RestoreQueuedTaskCount => _taskQueueManager.PendingCount();

	public DelegateCommand QueryPreviewRootCommand { get; private set; }

	public DelegateCommand<FileTreeNode> TogglePreviewEntryCommand { get; private set; }

	public DelegateCommand StartRestoreCommand { get; private set; }

	public DelegateCommand SelectRestoreDirectoryCommand { get; private set; }

	public DelegateCommand<BackupTask2> PauseRestoreTaskCommand { get; private set; }

	public DelegateCommand<BackupTask2> ContinueRestoreTaskCommand { get; private set; }

	public DelegateCommand<BackupTask2> CancelRestoreTaskCommand { get; private set; }

	public DelegateCommand<BackupTask2> CloseRestoreTaskCommand { get; private set; }

	public DelegateCommand ToggleTaskListCommand { get; private set; }

	public DelegateCommand<BackupTask2> ShowFailureListCommand { get; private set; }

	public DelegateCommand CloseFailureListCommand { get; private set; }

	public DelegateCommand AddPreviewSelectionToRestoreCommand { get; private set; }

	public string PreviewBackupFilePath
	{
		get => _previewBackupFilePath;
		set
		{
			// Switching archives discards the old tree and selection; the header is forced to
			// unchecked directly because there are no nodes left to derive it from.
			if (_previewBackupFilePath == value) return;
			_previewBackupFilePath = value;
			_selection.Clear();
			PreviewEntries.Clear();
			VisiblePreviewEntries.Clear();
			SetAllPreviewEntriesSelected(false, false);
			RaisePropertyChanged("PreviewBackupFilePath");
			RaisePropertyChanged("CanStartRestore");
		}
	}

	public string RestoreDirectory
	{
		get => _restoreDirectory;
		set
		{
			if (_restoreDirectory == value) return;
			_restoreDirectory = value;
			RaisePropertyChanged("RestoreDirectory");
			RaisePropertyChanged("CanStartRestore");
		}
	}

	public string PreviewStatus
	{
		get => _previewStatus;
		private set
		{
			if (_previewStatus != value)
			{
				_previewStatus = value;
				RaisePropertyChanged("PreviewStatus");
			}
		}
	}

	public bool IsPreviewPending
	{
		get => _isPreviewPending;
		private set
		{
			// The busy flag gates both the archive selector and the restore button, so all three
			// bindings are raised together.
			if (_isPreviewPending == value) return;
			_isPreviewPending = value;
			RaisePropertyChanged("PreviewLoadingVisibility");
			RaisePropertyChanged("IsArchiveSelectorEnabled");
			RaisePropertyChanged("CanStartRestore");
		}
	}

	public bool IsArchiveSelectorEnabled => !IsPreviewPending;

	/// <summary>
	/// The destination folder is not checked here; QueueRestoreRequest checks it later.
	/// </summary>
	public bool CanStartRestore => !IsPreviewPending && _selection.HasPaths() && !String.IsNullOrWhiteSpace(PreviewBackupFilePath);

	public bool? AreAllPreviewEntriesSelected
	{
		get => _areAllPreviewEntriesSelected;
		set
		{
			// The incoming value is not used. A header that is checked becomes unchecked; an
			// unchecked or mixed header checks everything. For example, clicking a mixed header
			// selects all nodes, and RebuildSelection then recomputes the header from the nodes.
			if (_areAllPreviewEntriesSelected == value) return;
			SetAllPreviewEntriesSelected(_areAllPreviewEntriesSelected != true, true);
		}
	}

	public bool IsTaskListOpen
	{
		get => _isTaskListOpen;
		set
		{
			if (_isTaskListOpen != value)
			{
				_isTaskListOpen = value;
				RaisePropertyChanged("IsTaskListOpen");
			}
		}
	}

	public bool IsFailureListOpen
	{
		get => _isFailureListOpen;
		private set
		{
			if (_isFailureListOpen == value) return;
			_isFailureListOpen = value;
			RaisePropertyChanged("IsFailureListOpen");
			// Broadcasts the open state on the BackGray channel each time the failure list opens
			// or closes.
			Messenger.Default.Send(value, MsgType.BackGray);
		}
	}

	public BackupTask2 SelectedFailureTask
	{
		get => _selectedFailureTask;
		private set
		{
			if (_selectedFailureTask != value)
			{
				_selectedFailureTask = value;
				RaisePropertyChanged("SelectedFailureTask");
				RaisePropertyChanged("FailurePaths");
			}
		}
	}

	/// <summary>
	/// Yields an empty sequence when no task is selected; it is re-raised whenever
	/// SelectedFailureTask changes.
	/// </summary>
	public IEnumerable<string> FailurePaths => SelectedFailureTask != null ? SelectedFailureTask.FailedPaths : Enumerable.Empty<string>();

	public bool IsRestoreToastVisible
	{
		get => _isRestoreToastVisible;
		private set
		{
			if (_isRestoreToastVisible != value)
			{
				_isRestoreToastVisible = value;
				RaisePropertyChanged("IsRestoreToastVisible");
			}
		}
	}

	public string RestoreToastText
	{
		get => _restoreToastText;
		private set
		{
			if (_restoreToastText != value)
			{
				_restoreToastText = value;
				RaisePropertyChanged("RestoreToastText");
			}
		}
	}

	public FileRestoreToastType RestoreToastType
	{
		get => _restoreToastType;
		private set
		{
			if (_restoreToastType != value)
			{
				_restoreToastType = value;
				RaisePropertyChanged("RestoreToastType");
			}
		}
	}

	public void SetOperationMode(ArchiveSource backupType)
	{
		_previewBackupType = backupType;
		// Any mode other than Else drops an import report in progress; StartImportReport only
		// begins a report in Else mode.
		if (backupType != ArchiveSource.Else)
		{
			_importReporter = null;
			_importReportSize = 0L;
		}
		BackupEventLogger.LogStage(backupType);
	}

	public void BeginPreview(string backupFilePath)
	{
		UpdatePreviewSource(backupFilePath, 0L, 0L);
	}

	public void UpdatePreviewSource(string backupFilePath, long backupSizeHint, long backupFileCountHint)
	{
		// Runs on the UI thread. Setting the same path again does not clear the tree, but
		// QueryPreviewRoot still runs, so re-selecting an archive reloads its root.
		RestoreViewModel2.DispatcherInvokeIfNeeded((Action)(() => {
			_previewBaseTotalSize = backupSizeHint;
			_previewBaseFileCount = backupFileCountHint;
			PreviewBackupFilePath = backupFilePath;
			BackupEventLogger.LogFileCheck(_previewBackupType, backupFilePath);
			QueryPreviewRoot();
		}));
	}

	/// <summary>
	/// Clears the staged queries, the busy flag, the task list and the failure list; the preview
	/// tree itself is left in place.
	/// </summary>
	public void ClearPreview()
	{
		_previewQueue.ClearItems();
		IsPreviewPending = false;
		CancelPreviewRootRestoreRequests();
		TaskStore.ClearTasks();
		CloseFailureList();
	}

	/// <summary>
	/// The order matters. First, every listed task that still owes a result log is copied into
	/// _taskCache, so its completion can be matched after TaskStore is cleared. Then ids with no
	/// cached task are dropped, since no completion could ever match them. Both loops use ToList
	/// because _taskCache and _orphanTaskIds change inside them.
	/// </summary>
	private void CancelPreviewRootRestoreRequests()
	{
		foreach (BackupTask2 task in Enumerable.ToList(Enumerable.Where(TaskStore.Tasks, new Func<BackupTask2, bool>(IsPreviewWaitingTask))))
		{
			_taskCache[task.TaskId] = task;
		}
		foreach (string item2 in Enumerable.ToList(Enumerable.Where(_orphanTaskIds, new Func<string, bool>(IsOrphanTaskMissing))))
		{
			_orphanTaskIds.Remove(item2);
		}
	}

	/// <summary>
	/// Looks in the live task list first, then in the cache of removed tasks; returns null when
	/// neither has the id.
	/// </summary>
	private BackupTask2 FindTaskForProgress(string taskId)
	{
		BackupTask2 restoreTask = TaskStore.FindTask(taskId);
		if (restoreTask != null)
		{
			return restoreTask;
		}
		if (!_taskCache.TryGetValue(taskId, out restoreTask))
		{
			return null;
		}
		return restoreTask;
	}

	public void StopAllRestoreTasks()
	{
		// Tasks still waiting in the queue are cancelled locally without any pipe traffic. Tasks
		// already sent get a Stop control message whose send result is ignored.
		foreach (BackupTask2 task in TaskStore.Tasks.Where(t => t.IsActive).ToList())
		{
			if (_taskQueueManager.TryCancel(task.TaskId))
			{
				task.MarkCancelled(0L, Enumerable.Empty<string>(), 0, null);
				continue;
			}
			SendPipeMessage(RequestCommand.FileRestore, new TaskRef { TaskId = task.TaskId }, sent => { }, ControlAction2.Stop);
		}
		_taskQueueManager.Clear();
		RaiseTaskQueueProperties();
		ClearPreview();
	}

	public void OnRestoreProgress(FileRestorePipeProgressReceiveInfo progressInfo)
	{
		// Progress is applied only to tasks still in the list; tasks held only in _taskCache are
		// ignored.
		if (progressInfo == null || TaskStore.FindTask(progressInfo.Task_id) == null)
		{
			return;
		}
		TaskStore.UpdateProgress(progressInfo.Task_id, progressInfo.Current_restore_size, progressInfo.Total_restore_size);
	}

	public void OnRestoreFailure(FileRestorePipeFailReceiveInfo failureInfo, int errorCode)
	{
		// Unlike progress, a completion also matches tasks held only in _taskCache, so a removed
		// task still finishes and gets its log.
		if (failureInfo == null || FindTaskForProgress(failureInfo.Task_id) == null)
		{
			return;
		}
		CompleteRestoreTask(failureInfo.Task_id, failureInfo.Total_files_count, failureInfo.Failed_files_count, failureInfo.Failed_file_paths, errorCode);
	}

	private void SelectRestoreDirectory()
	{
		if (SelectRestoreFolder()) return;
	}

	private bool SelectRestoreFolder()
	{
		// Preselects the current destination only if it still exists. A cancelled dialog returns
		// false and leaves RestoreDirectory unchanged.
		using (System.Windows.Forms.FolderBrowserDialog folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog())
		{
			folderBrowserDialog.Description = Localizer.GetString("Restore_SelectDirectory_Description");
			folderBrowserDialog.ShowNewFolderButton = true;
			if (Directory.Exists(RestoreDirectory))
			{
				folderBrowserDialog.SelectedPath = RestoreDirectory;
			}
			if (folderBrowserDialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
			{
				return false;
			}
			RestoreDirectory = folderBrowserDialog.SelectedPath;
			return true;
		}
	}

	private void QueryPreviewRoot()
	{
		// A blank or whitespace-only archive path sends nothing and prompts the user to pick an
		// archive.
		string text = (PreviewBackupFilePath ?? String.Empty).Trim();
		if (text.Length == 0)
		{
			PreviewStatus = Localizer.GetString("Restore_Preview_PleaseSelectArchive");
			return;
		}
		QueryPreviewRoot(text, string.Empty);
	}

	private void QueryPreviewRoot(string archivePath, string queryDir)
	{
		BackupItem2 previousItem;
		// The store hands back the request this one supersedes; that node's loading indicator is
		// cleared so it does not spin forever.
		BackupItem2 previewItem = _previewQueue.AddItemWithPrevious(archivePath, queryDir, out previousItem);
		if (previousItem != null)
		{
			SetPreviewNodeLoading(previousItem.GetPath(), false);
		}
		IsPreviewPending = true;
		// When the store yields no item, no request is sent and the status reports a load failure.
		if (previewItem == null)
		{
			PreviewStatus = Localizer.GetString("Restore_Preview_LoadFailed");
			return;
		}
		SendPreviewPipeMessage(previewItem);
	}

	private void SendPreviewPipeMessage(BackupItem2 previewItem)
	{
		// A root query (blank path) may start an import report, and the status text tells a root
		// load apart from a subfolder load.
		StartImportReport(previewItem);
		PreviewStatus = Localizer.GetString(string.IsNullOrWhiteSpace(previewItem.GetPath()) ? "Restore_Preview_LoadingRoot" : "Restore_Preview_LoadingDir");
		// Recursive is false, so each reply holds a single level; deeper levels are requested when
		// a folder is expanded.
		SendPipeMessage(RequestCommand.FilePreview, new FilePreviewPipeMsgSendInfo
		{
			Backup_file_path = previewItem.GetLabel(),
			Query_dir = previewItem.GetPath(),
			Recursive = false
		}, sent => OnPreviewRequestSent(previewItem, sent), ControlAction2.Start);
	}

	private void ProcessNextPreviewQuery()
	{
		// The busy flag stays set only while another staged query is available to send.
		BackupItem2 nextItem = _previewQueue.RotateItems();
		IsPreviewPending = nextItem != null;
		if (nextItem != null)
		{
			SendPreviewPipeMessage(nextItem);
		}
	}

	private void OnPreviewRequestSent(BackupItem2 previewItem, bool sent)
	{
		// A refused send ends the awaited query as a failed load; a query superseded meanwhile is
		// left alone.
		if (sent || _previewQueue.GetFirstItem() != previewItem) return;
		ReportImportError(ErrorCode.Failed_Unkonow, previewItem);
		SetPreviewNodeLoading(previewItem.GetPath(), false);
		PreviewStatus = Localizer.GetString("Restore_Preview_LoadFailed");
		ProcessNextPreviewQuery();
	}

	private void TogglePreviewEntry(FileTreeNode entry)
	{
		// Only folders expand. Collapsing discards the loaded children, so reopening the folder
		// requests them again.
		if (entry == null || !entry.IsDirectory) return;
		entry.IsExpanded = !entry.IsExpanded;
		if (!entry.IsExpanded)
		{
			entry.ResetChildren();
			RefreshVisiblePreviewEntries();
			return;
		}
		RefreshVisiblePreviewEntries();
		// A child request is sent only when nothing is loaded or loading yet. IsChildrenLoading is
		// set first so that a repeated toggle cannot send a second request.
		if (!entry.IsExpanded || (entry.IsChildrenLoaded || entry.IsChildrenLoading)) return;
		entry.IsChildrenLoading = true;
		QueryPreviewRoot(PreviewBackupFilePath, entry.Path);
	}

	private void StartRestore()
	{
		if (!CanStartRestore)
		{
			PreviewStatus = Localizer.GetString("Restore_Preview_NoItemsSelected");
			return;
		}
		// The folder picker always opens, even when a destination is already set; cancelling it
		// aborts the restore.
		if (!SelectRestoreFolder()) return;
		QueueRestoreRequest(_selection.GetSortedPaths(), RestoreDirectory, false);
	}

	public bool TryStartRestore(string destinationDirectory, string sourcePath)
	{
		// A drag-started restore is refused while a preview query is in flight. It uses the ticked
		// selection when there is one, otherwise only the dragged path.
		if (IsPreviewPending)
		{
			PreviewStatus = Localizer.GetString("Restore_Preview_BusyCannotAdd");
			return false;
		}
		var sourcePaths = _selection.HasPaths() ? ((IEnumerable<string>)_selection.GetSortedPaths()) : new[] { sourcePath };
		return QueueRestoreRequest(sourcePaths, destinationDirectory, true);
	}

	public void ShowReadyStatus()
	{
		PreviewStatus = Localizer.GetString("Restore_Preview_Ready");
	}

	/// <summary>
	/// The checks run in this order: archive file exists, at least one path, destination exists, no
	/// matching active task, user confirms, product registered. Each early exit sets a status or a
	/// toast and returns false, and nothing is queued.
	/// </summary>
	private bool QueueRestoreRequest(IEnumerable<string> sourcePaths, string destinationDirectory, bool isDrag)
	{
		string archivePath = (PreviewBackupFilePath ?? string.Empty).Trim();
		if (!File.Exists(archivePath))
		{
			PreviewStatus = Localizer.GetString("Restore_Preview_BackupFileMissing");
			return false;
		}
		// The paths pass through a fresh ExcludedPathSet to get the set's sorted form; a null
		// sequence is treated as empty.
		ExcludedPathSet requestSelection = new ExcludedPathSet();
		foreach (string item in sourcePaths ?? Enumerable.Empty<string>())
		{
			requestSelection.SetPath(item, true);
		}
		string[] array = Enumerable.ToArray(requestSelection.GetSortedPaths());
		if (array.Length == 0)
		{
			PreviewStatus = Localizer.GetString("Restore_Preview_NoItemsSelected");
			return false;
		}
		destinationDirectory = (destinationDirectory ?? string.Empty).Trim();
		if (!Directory.Exists(destinationDirectory))
		{
			PreviewStatus = Localizer.GetString("Restore_Preview_DestinationMissing");
			return false;
		}
		if (TaskStore.ContainsActiveTask(archivePath, array, destinationDirectory))
		{
			ShowRestoreToast("Restore_Preview_ConfigWarning", FileRestoreToastType.Warning);
			return false;
		}
		// The tally and stage logging happen before the confirmation dialog, so they are recorded
		// even when the user answers No.
		RestoreTally tally = CountRestoreItems(array, isDrag);
		BackupEventLogger.LogFourValues(tally.FileCount, tally.DirCount, tally.FailedCount, tally.TotalSize);
		BackupEventLogger.LogStageDetails(_previewBackupType, isDrag, array.Length, tally.TotalSize);
		string accessDeniedText = string.Format(Localizer.GetString("Restore_AccessDenied_ContinueQuery"), destinationDirectory);
		// The task list popup is closed before the modal question appears; it is reopened once a
		// task has been added.
		if (IsTaskListOpen)
		{
			IsTaskListOpen = false;
		}
		DialogChoice accessDeniedResult = DialogService.ShowChoiceDialog(accessDeniedText, Localizer.GetString("Common_Yes"), Localizer.GetString("Common_No"), MessageLevel.Question);
		BackupEventLogger.LogTriStateOnly(accessDeniedResult);
		if (accessDeniedResult != DialogChoice.Yes)
		{
			return false;
		}
		if (!ValidateRestoreRegistration())
		{
			return false;
		}
		// The id is the prefix followed by a GUID in N format, that is 32 hex digits without
		// dashes.
		string taskId = "restore_task_" + Guid.NewGuid().ToString("N");
		BackupTask2 task = TaskStore.AddTask(taskId, archivePath, array, destinationDirectory, _previewBaseTotalSize, _previewBaseFileCount, isDrag, _previewBackupType == ArchiveSource.Import);
		_taskCache[taskId] = task;
		IsTaskListOpen = true;
		_taskQueueManager.TryEnqueue(taskId);
		RaiseTaskQueueProperties();
		// When the task cannot be promoted it stays queued and the call still reports success;
		// ReleaseQueuedTasks sends it later through StartQueuedRestore.
		if (!_taskQueueManager.TryPromote(taskId))
		{
			return true;
		}
		SendPipeMessage(RequestCommand.FileRestore, new FileRestorePipeMsgSendInfo
		{
			Task_id = taskId,
			Backup_file_path = archivePath,
			Source_paths = array.ToList(),
			Restore_dir = destinationDirectory
		}, sent => OnRestoreRequestSent(taskId, destinationDirectory, array, tally, sent), ControlAction2.Start);
		return true;
	}

	/// <summary>
	/// The tally is not stored on the task, so it is recounted against the current preview tree.
	/// Paths no longer in the tree count as files with zero size.
	/// </summary>
	private void StartQueuedRestore(BackupTask2 task)
	{
		if (task == null)
		{
			return;
		}
		RestoreTally tally = CountRestoreItems(task.SourcePaths, task.IsDrag);
		SendPipeMessage(RequestCommand.FileRestore, new FileRestorePipeMsgSendInfo
		{
			Task_id = task.TaskId,
			Backup_file_path = task.ArchivePath,
			Source_paths = task.SourcePaths.ToList(),
			Restore_dir = task.Destination
		}, sent => OnQueuedRestoreRequestSent(task, tally, sent), ControlAction2.Start);
	}

	private void OnQueuedRestoreRequestSent(BackupTask2 task, RestoreTally tally, bool sent)
	{
		OnRestoreRequestSent(task.TaskId, task.Destination, task.SourcePaths, tally, sent);
	}

	/// <summary>
	/// Every task handed to the pipe owes one result log. A refused send finishes the task as
	/// failed, which logs it and frees its slot for the queued tasks.
	/// </summary>
	private void OnRestoreRequestSent(string taskId, string destinationDirectory, string[] sourcePaths, RestoreTally tally, bool sent)
	{
		_orphanTaskIds.Add(taskId);
		if (sent)
		{
			BackupEventLogger.LogStageWithPath(_previewBackupType, destinationDirectory, sourcePaths.Length, tally.TotalSize);
			return;
		}
		CompleteRestoreTask(taskId, sourcePaths.Length, 0L, null, (int)ErrorCode.Failed_Unkonow);
	}

	private void RaiseTaskQueueProperties()
	{
		RaisePropertyChanged("RestoreActiveTaskCount");
		RaisePropertyChanged("RestoreQueuedTaskCount");
	}

	private void PauseRestoreTask(BackupTask2 task)
	{
		ControlRestoreTask(task, ControlAction2.Paused, false);
	}

	private void ContinueRestoreTask(BackupTask2 task)
	{
		ControlRestoreTask(task, ControlAction2.Continue, false);
	}

	private void CancelRestoreTask(BackupTask2 task)
	{
		// A task still waiting in the queue is cancelled locally with zero counts and no pipe
		// message. Only a task already sent needs the confirmation dialog and a Stop message.
		if (task != null && _taskQueueManager.TryCancel(task.TaskId))
		{
			task.MarkCancelled(0L, Enumerable.Empty<string>(), 0, null);
			RaiseTaskQueueProperties();
			return;
		}
		ControlRestoreTask(task, ControlAction2.Stop, true);
	}

	private void CloseRestoreTask(BackupTask2 task)
	{
		if (task == null)
		{
			return;
		}
		// Closing an active task means cancelling it, and the task stays listed. A finished task
		// is removed, and the failure list is closed first if it shows that task.
		if (task.IsActive)
		{
			CancelRestoreTask(task);
			return;
		}
		if (SelectedFailureTask == task)
		{
			CloseFailureList();
		}
		TaskStore.RemoveTask(task.TaskId);
	}

	private void ControlRestoreTask(BackupTask2 task, ControlAction2 action, bool confirm)
	{
		if (task == null)
		{
			return;
		}
		if (confirm)
		{
			DialogChoice choice = DialogService.ShowChoiceDialog(string.Format(Localizer.GetString("Restore_CancelTask_Confirm"), task.SourcePaths.Length), Localizer.GetString("Common_Yes"), Localizer.GetString("Common_No"), MessageLevel.Question);
			BackupEventLogger.LogStateDetail(false, choice);
			if (choice != DialogChoice.Yes)
			{
				return;
			}
		}
		// The paused state is read before TryUpdateStatus changes State. If the status update is
		// refused, nothing is logged or sent.
		bool wasPaused = task.State == BackupJobStatus.Paused;
		if (!TaskStore.TryUpdateStatus(task.TaskId, ToControlAction(action)))
		{
			return;
		}
		// Elapsed time is measured from task.CreatedAt to DateTime.UtcNow.
		BackupEventLogger.LogTaskAction(action, wasPaused, task.CurrentSize, task.TotalSize, DateTime.UtcNow - task.CreatedAt);
		SendPipeMessage(RequestCommand.FileRestore, new TaskRef { TaskId = task.TaskId }, sent => OnTaskControlSent(task, action, sent), action);
	}

	/// <summary>
	/// A refused send drops the pending request; a sent one waits for the engine's paused,
	/// continued or final record.
	/// </summary>
	private void OnTaskControlSent(BackupTask2 task, ControlAction2 action, bool sent)
	{
		if (!sent)
		{
			TaskStore.ApplyStatus(task.TaskId, ToControlAction(action));
		}
	}

	/// <summary>
	/// Example: "A" is a folder of size 100, "b.txt" is a file of size 20, and "x" is not in the
	/// tree; this gives DirCount 1, FileCount 2 and TotalSize 120. The size report then replaces
	/// the file and folder counts and supplies FailedCount, while TotalSize is kept. Negative sizes
	/// count as zero.
	/// </summary>
	private RestoreTally CountRestoreItems(IEnumerable<string> sourcePaths, bool isDrag)
	{
		var tally = new RestoreTally();
		foreach (string sourcePath in sourcePaths ?? Enumerable.Empty<string>())
		{
			FileTreeNode previewEntry = FindPreviewEntryByPath(sourcePath);
			if (previewEntry == null)
			{
				tally.FileCount++;
				continue;
			}
			if (previewEntry.IsDirectory)
			{
				tally.DirCount++;
			}
			else
			{
				tally.FileCount++;
			}
			tally.TotalSize += Math.Max(0L, previewEntry.Size);
		}
		SizeReport sizeReport = StatusFormatter.CreateSizeReport(isDrag, tally.FileCount, tally.DirCount, tally.TotalSize);
		tally.FileCount = sizeReport.FileCount;
		tally.DirCount = sizeReport.DirCount;
		tally.FailedCount = sizeReport.FailedCount;
		return tally;
	}

	/// <summary>
	/// Every action other than Paused and Continue maps to Stop.
	/// </summary>
	private static ControlAction ToControlAction(ControlAction2 action)
	{
		if (action == ControlAction2.Paused)
		{
			return ControlAction.Pause;
		}
		if (action == ControlAction2.Continue)
		{
			return ControlAction.Continue;
		}
		return ControlAction.Stop;
	}

	private void ToggleTaskList()
	{
		IsTaskListOpen = !IsTaskListOpen;
	}

	private void ShowFailureList(BackupTask2 task)
	{
		// Opens only for a task that failed without being cancelled and has at least one failed
		// path.
		if (task == null || task.State != BackupJobStatus.Failed || task.WasCancelled || task.FailedPaths == null || task.FailedPaths.Length == 0)
		{
			return;
		}
		SelectedFailureTask = task;
		IsFailureListOpen = true;
		// Both flags are set for the duration of the ShowItems call and reset in finally, even
		// when it throws.
		try
		{
			ItemListDialog.ShowItems(task.FailedPaths, Localizer.GetString("Restore_FailedFiles_Title"));
		}
		finally
		{
			IsFailureListOpen = false;
			SelectedFailureTask = null;
		}
	}

	private void ShowRestoreToast(string messageKey, FileRestoreToastType toastType)
	{
		RestoreViewModel2.DispatcherInvokeIfNeeded((Action)(() => {
			RestoreToastType = toastType;
			RestoreToastText = Localizer.GetString(messageKey);
			// Hiding and then showing raises two change notifications, so a toast that is already
			// visible is shown again instead of being ignored as unchanged.
			IsRestoreToastVisible = false;
			IsRestoreToastVisible = true;
		}));
	}

	private void CloseFailureList()
	{
		IsFailureListOpen = false;
		SelectedFailureTask = null;
	}

	private void OnFilePreviewPipeMsgReceived(BaseLibCommunicationInfo<string> messageInfo)
	{
		// Null messages are dropped. After marshalling, command 5 goes to the preview handler, 6
		// goes to the open-folder handler, and any other value is ignored.
		if (messageInfo == null) return;
		RestoreViewModel2.DispatcherInvokeIfNeeded((Action)(() => {
			try
			{
				if (messageInfo.Request_cmd == 5)
				{
					HandleFilePreviewPipeMessage(messageInfo);
				}
				else if (messageInfo.Request_cmd == 6)
				{
					HandleOpenResourceFolderMessage(messageInfo);
				}
			}
			catch (Exception ex)
			{
				logger.Error(ex, "[16001][2013]");
				PreviewStatus = Localizer.GetString("Restore_Preview_ResponseFailed");
			}
		}));
	}

	/// <summary>
	/// Only the final record answers the awaited query; a reply for another folder is dropped.
	/// An error code or an unreadable reply counts as a failed load. Either way the next staged
	/// query is sent.
	/// </summary>
	private void HandleFilePreviewPipeMessage(BaseLibCommunicationInfo<string> messageInfo)
	{
		BackupItem2 previewItem = _previewQueue.GetFirstItem();
		if (messageInfo.Status != ExecutionStage.Finish || previewItem == null) return;
		FilePreviewPipeMsgReceiveInfo previewInfo = DeserializePreviewData<FilePreviewPipeMsgReceiveInfo>(messageInfo.Data);
		if (previewInfo != null && !IsPreviewQueryFor(previewItem, previewInfo.Current_path)) return;
		if (messageInfo.Error_code != ErrorCode.None || previewInfo == null || previewInfo.Childrens == null)
		{
			ReportImportError(messageInfo.Error_code != ErrorCode.None ? messageInfo.Error_code : ErrorCode.Failed_Unkonow, previewItem);
			SetPreviewNodeLoading(previewItem.GetPath(), false);
			PreviewStatus = Localizer.GetString("Restore_Preview_LoadFailed");
		}
		else
		{
			ReportImportChildren(previewInfo, previewItem);
			TryCompleteImportReport(previewItem);
			ApplyPreviewResult(previewItem, previewInfo);
		}
		ProcessNextPreviewQuery();
	}

	/// <summary>
	/// File-restore records by data type: 1 started, 3 paused, 4 continued (task id only), 2
	/// progress, 8 final result. A stopped task ends as cancelled.
	/// </summary>
	private void HandleOpenResourceFolderMessage(BaseLibCommunicationInfo<string> messageInfo)
	{
		switch (messageInfo.Data_type)
		{
			case 1:
			case 3:
			case 4:
				FileRestoreTaskIdReceiveInfo taskInfo = DeserializePreviewData<FileRestoreTaskIdReceiveInfo>(messageInfo.Data);
				if (taskInfo != null)
				{
					TaskStore.UpdateTask(taskInfo.Task_id, messageInfo.Data_type == (int)PipeMessageType.Pause_or_continue ? "paused" : "running", 0, null, 0L, 0L, null);
				}
				break;
			case 2:
				OnRestoreProgress(DeserializePreviewData<FileRestorePipeProgressReceiveInfo>(messageInfo.Data));
				break;
			case 8:
				FileRestoreOperationResultReceiveInfo result = DeserializePreviewData<FileRestoreOperationResultReceiveInfo>(messageInfo.Data);
				if (result == null) break;
				int errorCode = (int)messageInfo.Error_code;
				if (errorCode != 0)
				{
					logger.Error(String.Format("Restore task {0} failed: {1}", result.Task_id, GetTaskErrorMessage(errorCode, result.Error)));
				}
				if (messageInfo.Error_code == ErrorCode.Stop)
				{
					TaskStore.UpdateTaskFiles(result.Task_id, result.Total_files_count, result.Failed_file_paths, errorCode, null);
				}
				CompleteRestoreTask(result.Task_id, result.Total_files_count, result.Failed_files_count, result.Failed_file_paths, errorCode);
				break;
		}
	}

	private void OnPreviewNotifyError(ProcessExitMessage exitMessage)
	{
		RestoreViewModel2.DispatcherInvokeIfNeeded((Action)(() => {
			// A process exit is acted on only while the first staged query is a root query with an
			// active import report. It then records the first error, drops every staged query and
			// shows a load failure.
			BackupItem2 previewItem = _previewQueue.GetFirstItem();
			if (!IsImportReportActive(previewItem))
			{
				return;
			}
			logger.Error(String.Format("Restore preview process exited: {0}", exitMessage.GetAlertTypeKey()));
			ReportFirstImportError(previewItem);
			_previewQueue.ClearItems();
			IsPreviewPending = false;
			SetPreviewNodeLoading(previewItem.GetPath(), false);
			PreviewStatus = Localizer.GetString("Restore_Preview_LoadFailed");
		}));
	}

	/// <summary>
	/// Only root queries in Else mode start a report; it is stamped with the current UTC time and
	/// keyed by the item's total bytes.
	/// </summary>
	private void StartImportReport(BackupItem2 previewItem)
	{
		if (_previewBackupType != ArchiveSource.Else || previewItem == null || !string.IsNullOrWhiteSpace(previewItem.GetPath()))
		{
			return;
		}
		_importReporter = new ResultReporter(DateTime.UtcNow);
		_importReportSize = previewItem.GetTotalBytes();
	}

	/// <summary>
	/// True only when a report exists, the item's total bytes equal the remembered size, and the
	/// item is a root query.
	/// </summary>
	private bool IsImportReportActive(BackupItem2 previewItem)
	{
		if (_importReporter == null || previewItem == null || _importReportSize != previewItem.GetTotalBytes())
		{
			return false;
		}
		return string.IsNullOrWhiteSpace(previewItem.GetPath());
	}

	/// <summary>
	/// Counts only the direct children in the reply and sums their sizes. For example, files of
	/// size 10 and 30 plus one folder of 60 report (2, 1, 100).
	/// </summary>
	private void ReportImportChildren(FilePreviewPipeMsgReceiveInfo previewInfo, BackupItem2 previewItem)
	{
		if (!IsImportReportActive(previewItem) || previewInfo == null || previewInfo.Childrens == null)
		{
			return;
		}
		int fileCount = previewInfo.Childrens.Files == null ? 0 : previewInfo.Childrens.Files.Count;
		int dirCount = previewInfo.Childrens.Dirs == null ? 0 : previewInfo.Childrens.Dirs.Count;
		long totalSize = (previewInfo.Childrens.Files ?? new List<PreviewFileInfo>()).Sum(file => file.Size) + (previewInfo.Childrens.Dirs ?? new List<PreviewDirInfo>()).Sum(dir => dir.Size);
		_importReporter.Report(fileCount, dirCount, totalSize);
	}

	/// <summary>
	/// Returns the reported success flag only once the reporter yields a result, and logs that
	/// result; otherwise it returns false.
	/// </summary>
	private bool TryCompleteImportReport(BackupItem2 previewItem)
	{
		if (!IsImportReportActive(previewItem))
		{
			return false;
		}
		BackupStatus status;
		if (!_importReporter.TryGetResult(out status))
		{
			return false;
		}
		LogImportStatus(status);
		return status.IsSuccessful();
	}

	private void ReportImportError(ErrorCode errorCode, BackupItem2 previewItem)
	{
		if (!IsImportReportActive(previewItem))
		{
			return;
		}
		BackupStatus status;
		if (_importReporter.TryReportError(errorCode, out status))
		{
			LogImportStatus(status);
		}
	}

	private void ReportFirstImportError(BackupItem2 previewItem)
	{
		if (!IsImportReportActive(previewItem))
		{
			return;
		}
		BackupStatus status;
		if (_importReporter.TryReportFirstError(out status))
		{
			LogImportStatus(status);
		}
	}

	private static void LogImportStatus(BackupStatus status)
	{
		BackupEventLogger.LogRecordWithTime(status.IsSuccessful(), status.Timestamp(), status.ProcessedCount(), status.FailedCount(), status.TotalBytes(), status.ErrorCode());
	}

	/// <summary>
	/// A root query matches a reply for any folder. Otherwise paths are compared after normalizing
	/// and ignoring case, so "C:\a\" equals "c:\A".
	/// </summary>
	private static bool IsPreviewQueryFor(BackupItem2 previewItem, string queryDir)
	{
		if (string.IsNullOrWhiteSpace(previewItem.GetPath()))
		{
			return true;
		}
		return string.Equals(NormalizePath(previewItem.GetPath()), NormalizePath(queryDir), StringComparison.OrdinalIgnoreCase);
	}

	private void ApplyPreviewResult(BackupItem2 previewItem, FilePreviewPipeMsgReceiveInfo previewInfo)
	{
		// A root reply replaces the whole tree and clears the selection before the checkbox states
		// are recomputed.
		if (string.IsNullOrWhiteSpace(previewItem.GetPath()))
		{
			List<FileTreeNode> rootEntries = BuildPreviewNodes(previewInfo.Childrens, null);
			PreviewEntries.Clear();
			foreach (FileTreeNode rootEntry in rootEntries)
			{
				PreviewEntries.Add(rootEntry);
			}
			_selection.Clear();
			RefreshAllParentStates();
		}
		else
		{
			FileTreeNode parentEntry = FindPreviewEntryByPath(previewItem.GetPath());
			// A reply for a folder that is no longer in the tree is ignored. If the folder was
			// collapsed while the request was running, its children are discarded.
			if (parentEntry == null)
			{
				return;
			}
			if (!parentEntry.IsExpanded)
			{
				parentEntry.ResetChildren();
				return;
			}
			List<FileTreeNode> childEntries = BuildPreviewNodes(previewInfo.Childrens, parentEntry);
			parentEntry.SetChildren(childEntries);
			parentEntry.IsChildrenLoaded = true;
			parentEntry.IsChildrenLoading = false;
			// A folder whose own path is selected ticks all its new children; otherwise the stored
			// paths decide each child, which can leave a child ticked, unticked or mixed.
			if (_selection.Contains(parentEntry.Path))
			{
				foreach (FileTreeNode childEntry in parentEntry.Children)
				{
					SetNodeSelected(childEntry, true);
				}
			}
			else
			{
				ApplySelectionToChildren(parentEntry.Children);
			}
			RefreshParentState(parentEntry);
		}
		RefreshVisiblePreviewEntries();
		// The status counts only the folders and files in this reply, not the whole tree.
		int dirCount = previewInfo.Childrens.Dirs == null ? 0 : previewInfo.Childrens.Dirs.Count;
		int fileCount = previewInfo.Childrens.Files == null ? 0 : previewInfo.Childrens.Files.Count;
		PreviewStatus = string.Format(Localizer.GetString("Restore_Preview_LoadedFormat"), dirCount, fileCount);
		RebuildSelection();
	}

	private List<FileTreeNode> BuildPreviewNodes(FilePreviewChildrensInfo childrens, FileTreeNode parent)
	{
		List<FileTreeNode> nodes = new List<FileTreeNode>();
		// Folders come before files, and each group is sorted by name ignoring case. Every node
		// gets the selection callback, and its depth is one more than its parent's (roots are 0).
		foreach (PreviewDirInfo dir in (childrens.Dirs ?? new List<PreviewDirInfo>()).OrderBy(d => d.Name, StringComparer.OrdinalIgnoreCase))
		{
			nodes.Add(new FileTreeNode(dir.Name, dir.Path, dir.Size, true, parent, GetChildDepth(parent), OnPreviewNodeSelectionChanged));
		}
		foreach (PreviewFileInfo file in (childrens.Files ?? new List<PreviewFileInfo>()).OrderBy(f => f.Name, StringComparer.OrdinalIgnoreCase))
		{
			nodes.Add(new FileTreeNode(file.Name, file.Path, file.Size, false, parent, GetChildDepth(parent), OnPreviewNodeSelectionChanged));
		}
		return nodes;
	}

	/// <summary>
	/// Flattens the tree in depth-first order, adding a node and then, for an expanded folder, its
	/// children. Roots A (expanded, child b) and C give A, b, C.
	/// </summary>
	private void RefreshVisiblePreviewEntries()
	{
		VisiblePreviewEntries.Clear();
		AddVisibleEntries(PreviewEntries);
		RaisePropertyChanged("VisiblePreviewEntries");
	}

	private void AddVisibleEntries(IEnumerable<FileTreeNode> entries)
	{
		foreach (FileTreeNode entry in entries)
		{
			VisiblePreviewEntries.Add(entry);
			if (!entry.IsDirectory)
			{
				continue;
			}
			if (entry.IsExpanded)
			{
				AddVisibleEntries(entry.Children);
			}
		}
	}

	private static int GetChildDepth(FileTreeNode parent)
	{
		if (parent == null)
		{
			return 0;
		}
		return parent.Depth + 1;
	}

	private FileTreeNode FindPreviewEntryByPath(string path)
	{
		return FindPreviewEntry(PreviewEntries, path);
	}

	/// <summary>
	/// Depth-first search; the first node whose normalized path matches, ignoring case, wins. It
	/// walks the Children of every node, whether or not the node is expanded.
	/// </summary>
	private static FileTreeNode FindPreviewEntry(IEnumerable<FileTreeNode> entries, string path)
	{
		foreach (FileTreeNode entry in entries)
		{
			if (string.Equals(NormalizePath(entry.Path), NormalizePath(path), StringComparison.OrdinalIgnoreCase))
			{
				return entry;
			}
			FileTreeNode childEntry = FindPreviewEntry(entry.Children, path);
			if (childEntry != null)
			{
				return childEntry;
			}
		}
		return null;
	}

	private void SetPreviewNodeLoading(string path, bool isLoading)
	{
		// The root query has a blank path and no node of its own, so there is nothing to mark.
		if (string.IsNullOrWhiteSpace(path))
		{
			return;
		}
		FileTreeNode entry = FindPreviewEntryByPath(path);
		if (entry != null)
		{
			entry.IsChildrenLoading = isLoading;
		}
	}

	private void OnPreviewNodeSelectionChanged(FileTreeNode entry, bool? oldValue, bool? newValue)
	{
		if (entry == null)
		{
			return;
		}
		// Files only take true or false, so a null new value for a file is ignored. For a folder
		// the new value is not used: a folder that was ticked becomes unticked, and an unticked or
		// mixed folder ticks its whole subtree.
		if (!entry.IsDirectory && !newValue.HasValue)
		{
			return;
		}
		bool isSelected = !entry.IsDirectory ? newValue.Value : oldValue != true;
		SetNodeSelected(entry, isSelected);
		RefreshParentState(entry.Parent);
		RebuildSelection();
	}

	/// <summary>
	/// With rebuildSelection the header is derived from the nodes; without it, the header is forced
	/// to isSelected, which the archive-change path needs because the tree is empty then.
	/// </summary>
	private void SetAllPreviewEntriesSelected(bool isSelected, bool rebuildSelection)
	{
		foreach (FileTreeNode entry in PreviewEntries)
		{
			SetNodeSelected(entry, isSelected);
		}
		if (rebuildSelection)
		{
			RebuildSelection();
			return;
		}
		_areAllPreviewEntriesSelected = isSelected;
		RaisePropertyChanged("AreAllPreviewEntriesSelected");
	}

	/// <summary>
	/// Applies the state to the node and every loaded descendant.
	/// </summary>
	private static void SetNodeSelected(FileTreeNode entry, bool isSelected)
	{
		entry.SetSelectedState(isSelected);
		foreach (FileTreeNode childEntry in entry.Children)
		{
			SetNodeSelected(childEntry, isSelected);
		}
	}

	/// <summary>
	/// A path that is itself selected ticks its whole subtree. A path matched by HasMatchingPath is
	/// marked mixed, its children are resolved, and RefreshParentState then recomputes it, so it
	/// becomes true or false when its loaded children agree. Any other path is unticked.
	/// </summary>
	private void ApplySelectionToChildren(IEnumerable<FileTreeNode> entries)
	{
		foreach (FileTreeNode entry in entries)
		{
			if (_selection.Contains(entry.Path))
			{
				SetNodeSelected(entry, true);
				continue;
			}
			if (_selection.HasMatchingPath(entry.Path))
			{
				entry.SetSelectedState(null);
				ApplySelectionToChildren(entry.Children);
				RefreshParentState(entry);
			}
			else
			{
				entry.SetSelectedState(false);
			}
		}
	}

	private void RefreshAllParentStates()
	{
		foreach (FileTreeNode entry in PreviewEntries)
		{
			RefreshParentState(entry);
		}
		RebuildSelection();
	}

	/// <summary>
	/// Walks up to the root. A node with no loaded children keeps its own state; for example,
	/// children in states true and false make the parent null.
	/// </summary>
	private static void RefreshParentState(FileTreeNode entry)
	{
		if (entry == null)
		{
			return;
		}
		if (entry.Children.Count > 0)
		{
			bool allSelected = entry.Children.All(child => child.IsSelected == true);
			bool allUnselected = entry.Children.All(child => child.IsSelected == false);
			entry.SetSelectedState(allSelected ? true : allUnselected ? (bool?)false : null);
		}
		RefreshParentState(entry.Parent);
	}

	private void RebuildSelection()
	{
		// The old paths are copied before the set is cleared so that paths absent from the loaded
		// tree can be added back afterwards.
		IReadOnlyCollection<string> previousPaths = _selection.ToArray();
		_selection.Clear();
		CollectSelectedPaths(PreviewEntries);
		foreach (string path in previousPaths)
		{
			if (IsPreviewPathLoaded(path))
			{
				continue;
			}
			_selection.SetPath(path, true);
		}
		// An empty tree gives false, because All over no items is true for allUnselected and
		// allSelected requires at least one entry.
		bool allSelected = PreviewEntries.Count > 0 && PreviewEntries.All(entry => entry.IsSelected == true);
		bool allUnselected = PreviewEntries.All(entry => entry.IsSelected == false);
		_areAllPreviewEntriesSelected = allSelected ? true : allUnselected ? (bool?)false : null;
		RaisePropertyChanged("AreAllPreviewEntriesSelected");
		RaisePropertyChanged("CanStartRestore");
	}

	private bool IsPreviewPathLoaded(string path)
	{
		return FindPreviewEntryByPath(path) != null;
	}

	/// <summary>
	/// Stops at the first fully ticked node, so a ticked folder contributes only its own path and
	/// none of its descendants.
	/// </summary>
	private void CollectSelectedPaths(IEnumerable<FileTreeNode> entries)
	{
		foreach (FileTreeNode entry in entries)
		{
			if (entry.IsSelected == true)
			{
				_selection.SetPath(entry.Path, true);
				continue;
			}
			CollectSelectedPaths(entry.Children);
		}
	}

	/// <summary>
	/// Trims whitespace and trailing backslashes; for example "C:\a\\ " becomes "C:\a", and null
	/// becomes an empty string.
	/// </summary>
	private static string NormalizePath(string path)
	{
		return (path ?? string.Empty).Trim().TrimEnd('\\');
	}

	/// <summary>
	/// When the product is not registered, a prompt is shown and the flag is read again after the
	/// prompt call returns, so registering from the prompt lets the restore go ahead.
	/// </summary>
	private bool ValidateRestoreRegistration()
	{
		if (NewRegisterBuyHelper.IsRegisted)
		{
			return true;
		}
		DialogService.ShowPromptDialog("Restore_RegisterRequired");
		return NewRegisterBuyHelper.IsRegisted;
	}

	/// <summary>
	/// An explicit message wins. One specific code maps to a fixed localized text, any other
	/// non-zero code is formatted into a message, and zero yields null.
	/// </summary>
	private string GetTaskErrorMessage(int errorCode, string errorMessage)
	{
		if (!string.IsNullOrWhiteSpace(errorMessage))
		{
			return errorMessage;
		}
		if (errorCode == 2811)
		{
			return Localizer.GetString("Restore_Failed_KnownError");
		}
		if (errorCode != 0)
		{
			return string.Format(Localizer.GetString("Restore_Failed_ErrorCodeFormat"), errorCode);
		}
		return null;
	}

	private void CompleteRestoreTask(string taskId, long totalFiles, long failedFiles, IEnumerable<string> failedPaths, int errorCode)
	{
		// Whether the task is listed and whether it was active are captured before the update,
		// because the update changes the task's state. A listed task is updated through TaskStore;
		// a task held only in the cache is marked directly.
		BackupTask2 task = FindTaskForProgress(taskId);
		bool isListed = TaskStore.FindTask(taskId) != null;
		bool wasActive = task != null && task.IsActive;
		if (isListed)
		{
			TaskStore.UpdateTransfer(taskId, totalFiles, failedFiles, failedPaths, errorCode, null);
		}
		else if (task != null)
		{
			task.MarkFinished(totalFiles, failedFiles, failedPaths, errorCode, null);
		}
		BackupTask2 finishedTask = FindTaskForProgress(taskId);
		if (finishedTask == null)
		{
			return;
		}
		// Releasing here lets queued tasks that were waiting on this one start.
		ReleaseQueuedTasks(taskId);
		// The log is written only for a task that was still active, and the cache entry is dropped
		// once that log is written.
		if (wasActive && WriteRestoreResultLog(finishedTask))
		{
			_taskCache.Remove(finishedTask.TaskId);
		}
		// A task held only in the cache gets no status text, toast or failure list.
		if (!isListed)
		{
			return;
		}
		if (finishedTask.State == BackupJobStatus.Succeeded)
		{
			PreviewStatus = Localizer.GetString("Restore_Succeeded");
			// The toast appears only when the task was still active, so a repeated completion does
			// not show it again.
			if (wasActive)
			{
				ShowRestoreToast("Restore_Succeeded", FileRestoreToastType.Success);
			}
			return;
		}
		if (wasActive)
		{
			ShowRestoreToast("Restore_Failed", FileRestoreToastType.Failure);
		}
		// ShowFailureList filters on its own, so it opens only for a failed task that has failed
		// paths.
		ShowFailureList(finishedTask);
	}

	private bool WriteRestoreResultLog(BackupTask2 task)
	{
		// Remove returns true only the first time for an id, which limits logging to once per
		// task.
		if (task == null || !_orphanTaskIds.Remove(task.TaskId))
		{
			return false;
		}
		CompletionKind completionKind = task.State == BackupJobStatus.Cancelled ? CompletionKind.Cancelled : task.State == BackupJobStatus.Succeeded ? CompletionKind.Succeeded : CompletionKind.Failed;
		BackupEventLogger.LogProgressSummary(completionKind, task.TotalFiles, task.FailedCount, task.CurrentSize, task.TotalSize, DateTime.UtcNow - task.CreatedAt, task.ErrorCode);
		// Blocks until the log write finishes; every await in WriteBackupLogAsync uses
		// ConfigureAwait(false), so its continuations do not need the UI thread.
		WriteBackupLogAsync(task).GetAwaiter().GetResult();
		return true;
	}

	private void ReleaseQueuedTasks(string taskId)
	{
		// Ids that match no known task are skipped, and tasks that are no longer active, such as
		// those cancelled while queued, are not started.
		foreach (string releasedTaskId in _taskQueueManager.Release(taskId))
		{
			BackupTask2 releasedTask = FindTaskForProgress(releasedTaskId);
			if (releasedTask == null)
			{
				continue;
			}
			if (releasedTask.IsActive)
			{
				StartQueuedRestore(releasedTask);
			}
		}
		RaiseTaskQueueProperties();
	}

	private async Task WriteBackupLogAsync(BackupTask2 task)
	{
		// Imported archives record only success or failure. Other restores record per-file
		// results, and any exception is logged rather than rethrown.
		if (!task.CanWriteBackupLog)
		{
			return;
		}
		try
		{
			if (task.IsImported)
			{
				await BackupLogManager.Instance.AddUserImportLogAsync(task.ArchivePath, task.TotalSize, 1, task.Destination, task.State == BackupJobStatus.Succeeded ? ErrorCode.Success : ErrorCode.Failed).ConfigureAwait(false);
				return;
			}
			if (task.State == BackupJobStatus.Succeeded)
			{
				// The summary is succeeded over total; for example, 10 files with 2 failed gives
				// "8/10", and the succeeded count never drops below zero.
				string summary = string.Format("{0}/{1}", Math.Max(0L, task.TotalFiles - task.FailedCount), task.TotalFiles);
				await BackupLogManager.Instance.AddRestoreBackupSuccessLogAsync(task.BackupTaskId, task.DocumentId, 1, task.Destination, summary, task.ArchivePath, task.FailedPaths.ToList()).ConfigureAwait(false);
				return;
			}
			// A cancelled task is logged as Cancelled, a positive task code is used as the
			// ErrorCode, and anything else becomes Failed.
			ErrorCode failureCode = task.State == BackupJobStatus.Cancelled ? ErrorCode.Cancelled : task.ErrorCode > 0 ? (ErrorCode)task.ErrorCode : ErrorCode.Failed;
			await BackupLogManager.Instance.AddRestoreBackupFailedLogAsync(task.BackupTaskId, task.DocumentId, 1, task.Destination, task.ArchivePath, failureCode, task.FailedPaths.ToList()).ConfigureAwait(false);
		}
		catch (Exception ex)
		{
			logger.Error(ex, "Failed to write restore log");
		}
	}

	private void SendPipeMessage<T>(RequestCommand requestCmd, T requestData, Action<bool> completed, ControlAction2 controlCommand)
	{
		// The request is serialized only to measure its UTF-8 byte count for Data_size; Data
		// carries the object itself.
		string requestBody = SerializableHelper.SerializeJsonCaseName(requestData);
		var request = new BaseLibCommunicationSendInfo<T>
		{
			Request_cmd = (int)requestCmd,
			Control_cmd = (ControlCommand)controlCommand,
			Module_id = BackupScenario.BackUpAndRestore,
			Has_data = true,
			Data_size = Encoding.UTF8.GetByteCount(requestBody),
			Data = requestData
		};
		// The send runs on the thread pool so the UI never waits on the pipe. An exception counts
		// as a failed send, and the callback is always marshalled back to the UI thread.
		Task.Run(delegate {
			bool sentMessage;
			try {
				sentMessage = SharedMemoryPipeClient.GetInstance().SendSucceeded(request);
			} catch (Exception ex) {
				logger.Error(ex, "[16001][1099]");
				sentMessage = false;
			}
			RestoreViewModel2.DispatcherInvokeIfNeeded(() => completed(sentMessage));
		});
	}

	private static T DeserializePreviewData<T>(string data) where T : class
	{
		// Blank input or JSON that fails to parse yields null instead of throwing.
		if (String.IsNullOrWhiteSpace(data)) return null;
		try
		{
			return SerializableHelper.DerializeJson<T>(data);
		}
		catch { return null; }
	}

	private static void DispatcherInvokeIfNeeded(Action action)
	{
		// Runs inline when there is no WPF application or the caller is already on the UI thread.
		// Otherwise it queues the action with BeginInvoke and returns before the action runs.
		if (Application.Current == null || Application.Current.Dispatcher.CheckAccess())
		{
			action();
			return;
		}
		Application.Current.Dispatcher.BeginInvoke(action);
	}

	/// <summary>
	/// A listed task counts as waiting when its result log is still owed.
	/// </summary>
	private bool IsPreviewWaitingTask(BackupTask2 task)
	{
		return _orphanTaskIds.Contains(task.TaskId);
	}

	/// <summary>
	/// An owed-log id is stale when no cached task carries it.
	/// </summary>
	private bool IsOrphanTaskMissing(string taskId)
	{
		return !_taskCache.ContainsKey(taskId);
	}

	/// <summary>
	/// Counts gathered by CountRestoreItems for logging; FailedCount comes only from the size
	/// report.
	/// </summary>
	private sealed class RestoreTally
	{
		public int FileCount { get; set; }

		public int DirCount { get; set; }

		public int FailedCount { get; set; }

		public long TotalSize { get; set; }
	}
}
