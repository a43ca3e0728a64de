/*
 * Holds the observable list of backup task items for the views, with the newest task first.
 * Callers find a task by its id and pass along progress, control actions and outcomes such as
 * failed, finished or cancelled. Changes to the list, or to a task's state, raise notifications
 * for Tasks, HasTasks and HasRunningTasks. Duplicate detection compares the archive path, the
 * destination and the set of source paths after normalizing them. A language change asks every
 * item to refresh.
 */
using AppGlobals = WindowsBackUp.Views;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System;
using TS.Language;

/// <summary>
/// Shared backup task collection. One task maps to one item.
/// </summary>
public sealed class TaskList2 : INotifyPropertyChanged
{
    public TaskList2()
    {
        Tasks = new ObservableCollection<BackupTask2>();
        AppGlobals.Localizer.Manager.AddLanguageChangedHandler(new EventHandler<LanguageChangedEventArgs>(OnLanguageChanged));
    }

    private void OnLanguageChanged(object sender, LanguageChangedEventArgs e)
    {
        foreach (var task in Tasks)
        {
            // The collection itself doesn't change on a language switch, so each item is told to
            // refresh on its own.
            task.NotifyResultChanged();
        }
    }

    public ObservableCollection<BackupTask2> Tasks { get; private set; }

    public bool HasTasks
    {
        get { return Tasks.Count > 0; }
    }

    public bool HasRunningTasks
    {
        get
        {
            foreach (var task in Tasks)
            {
                if (task.IsActive)
                {
                    return true;
                }
            }
            return false;
        }
    }

    /// <summary>
    /// Scans the whole list on every read.
    /// </summary>
    public int RunningTaskCount
    {
        get
        {
            int count = 0;
            foreach (var task in Tasks)
            {
                if (task.IsActive)
                {
                    count++;
                }
            }
            return count;
        }
    }

    public event PropertyChangedEventHandler PropertyChanged;

    public BackupTask2 AddTask(string taskId, string archivePath, IEnumerable<string> sourcePaths, string destination, long totalCount, long totalBytes, bool compressEnabled, bool uploadEnabled)
    {
        BackupTask2 item = new BackupTask2(taskId, archivePath, sourcePaths, destination,
            totalCount, totalBytes, compressEnabled, uploadEnabled);
        // Inserting at index 0 keeps the newest task first, so FindTask returns the newest task
        // when ids repeat.
        Tasks.Insert(0, item);
        RaiseAggregateChanged();
        return item;
    }

    /// <summary>
    /// Only active tasks count, and all three must match. Example: the sources {"C:/Data/",
    /// "c:\data"} normalize to the single entry "C:\Data" and so equal {"C:\DATA"}.
    /// </summary>
    public bool ContainsActiveTask(string archivePath, IEnumerable<string> sourcePaths, string destination)
    {
        string normalizedArchivePath = NormalizePath(archivePath);
        string normalizedDestination = NormalizePath(destination);
        string[] normalizedSourcePaths = NormalizePaths(sourcePaths);

        foreach (var task in Tasks)
        {
            if (!task.IsActive)
            {
                continue;
            }
            if (!string.Equals(NormalizePath(task.ArchivePath), normalizedArchivePath, StringComparison.OrdinalIgnoreCase))
            {
                continue;
            }
            if (!string.Equals(NormalizePath(task.Destination), normalizedDestination, StringComparison.OrdinalIgnoreCase))
            {
                continue;
            }
            // SequenceEqual works as a set comparison here because both arrays are de-duplicated
            // and sorted the same way.
            if (!normalizedSourcePaths.SequenceEqual(NormalizePaths(task.SourcePaths), StringComparer.OrdinalIgnoreCase))
            {
                continue;
            }
            return true;
        }

        return false;
    }

    /// <summary>
    /// Unknown ids are ignored, and no list-level notification is raised.
    /// </summary>
    public void UpdateProgress(string taskId, long processedCount, long processedBytes)
    {
        BackupTask2 task = FindTask(taskId);
        if (task != null)
        {
            task.UpdateProgress(processedCount, processedBytes);
        }
    }

    /// <summary>
    /// False when the id is unknown or when the item rejects the action.
    /// </summary>
    public bool TryUpdateStatus(string taskId, ControlAction action)
    {
        BackupTask2 task = FindTask(taskId);
        return task != null && task.TrySetControl(action);
    }

    public void ApplyStatus(string taskId, ControlAction action)
    {
        BackupTask2 task = FindTask(taskId);
        if (task != null)
        {
            task.ClearControl(action);
        }
    }

    /// <summary>
    /// The notification fires after the item changes, so HasRunningTasks is re-read against the new
    /// status.
    /// </summary>
    public void UpdateTask(string taskId, string status, int code, string message, long processedCount, long processedBytes, IEnumerable<string> fileNames)
    {
        BackupTask2 task = FindTask(taskId);
        if (task == null)
        {
            return;
        }
        task.ApplyStatusUpdate(status, code, message, processedCount, processedBytes, fileNames);
        RaiseAggregateChanged();
    }

    /// <summary>
    /// Despite its name, this records a failure on the item through MarkFailed.
    /// </summary>
    public void UpdateProgressDetails(string taskId, long processedBytes, IEnumerable<string> fileNames, int totalFileCount)
    {
        BackupTask2 task = FindTask(taskId);
        if (task != null)
        {
            task.MarkFailed(processedBytes, fileNames, totalFileCount);
            RaiseAggregateChanged();
        }
    }

    /// <summary>
    /// Records completion through MarkFinished, including the final archive path.
    /// </summary>
    public void UpdateTransfer(string taskId, long totalCount, long totalBytes, IEnumerable<string> fileNames, int totalFileCount, string archivePath)
    {
        BackupTask2 task = FindTask(taskId);
        if (task != null)
        {
            task.MarkFinished(totalCount, totalBytes, fileNames, totalFileCount, archivePath);
            RaiseAggregateChanged();
        }
    }

    /// <summary>
    /// Records cancellation through MarkCancelled, together with the message.
    /// </summary>
    public void UpdateTaskFiles(string taskId, long processedBytes, IEnumerable<string> fileNames, int totalFileCount, string message)
    {
        BackupTask2 task = FindTask(taskId);
        if (task != null)
        {
            task.MarkCancelled(processedBytes, fileNames, totalFileCount, message);
            RaiseAggregateChanged();
        }
    }

    /// <summary>
    /// An active task is never removed; false means the id is unknown or the task is still running.
    /// </summary>
    public bool RemoveTask(string taskId)
    {
        BackupTask2 task = FindTask(taskId);
        if (task == null || task.IsActive)
        {
            return false;
        }
        Tasks.Remove(task);
        RaiseAggregateChanged();
        return true;
    }

    /// <summary>
    /// Unlike RemoveTask, this also drops active tasks.
    /// </summary>
    public void ClearTasks()
    {
        Tasks.Clear();
        RaiseAggregateChanged();
    }

    /// <summary>
    /// A linear scan with ordinal string equality; returns null when nothing matches.
    /// </summary>
    public BackupTask2 FindTask(string taskId)
    {
        foreach (var task in Tasks)
        {
            if (task.TaskId == taskId)
            {
                return task;
            }
        }
        return null;
    }

    public void ResetAllTasks()
    {
        foreach (var task in Tasks)
        {
            task.NotifyIfActive();
        }
    }

    private void RaiseAggregateChanged()
    {
        NotifyPropertyChanged("Tasks");
        NotifyPropertyChanged("HasTasks");
        NotifyPropertyChanged("HasRunningTasks");
    }

    private void NotifyPropertyChanged(string propertyName)
    {
        // Copying the handler to a local first means a subscriber leaving between the check and
        // the call can't cause a null call.
        PropertyChangedEventHandler handler = PropertyChanged;
        if (handler != null)
        {
            handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    private static string[] NormalizePaths(IEnumerable<string> sourcePaths)
    {
        // A null input counts as no paths. Duplicates are removed ignoring case and the result is
        // sorted, so the order and repeats of the input don't matter.
        IEnumerable<string> source = sourcePaths ?? Enumerable.Empty<string>();
        var normalized = source
            .Select(NormalizePath)
            .Distinct(StringComparer.OrdinalIgnoreCase)
            .OrderBy(path => path, StringComparer.OrdinalIgnoreCase);
        return normalized.ToArray();
    }

    private static string NormalizePath(string path)
    {
        // Null becomes empty, and an empty path returns early because GetFullPath throws on empty
        // input.
        string normalized = (path ?? string.Empty).Trim().Replace('/', '\\');
        if (normalized.Length == 0)
        {
            return normalized;
        }

        try
        {
            // Relative paths resolve against the current directory. A bare root such as "C:\" is
            // kept whole, since trimming it to "C:" would mean a different path; "D:/Backup/"
            // becomes "D:\Backup".
            string fullPath = Path.GetFullPath(normalized);
            string root = Path.GetPathRoot(fullPath);
            if (!string.IsNullOrEmpty(fullPath) && string.Equals(fullPath, root, StringComparison.OrdinalIgnoreCase))
            {
                return root;
            }
            return fullPath.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
        }
        catch
        {
            // Paths that GetFullPath rejects fall back to the trimmed text with only trailing
            // backslashes removed.
            return normalized.TrimEnd('\\');
        }
    }
}
