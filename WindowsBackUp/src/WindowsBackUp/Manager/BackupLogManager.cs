/*
 * Keeps a newest-first, in-memory list of backup, restore, deletion and import log entries that
 * mirrors the log table reached through BackupDataAccessHelper, and keeps the two in step. The
 * first read of LogCollection or of a query method loads the list lazily. InitializeAsync or
 * RefreshAsync can instead load it ahead of time from a database read that enriches each row with
 * its task and document details. Each Add method builds a BackupTaskLogInfo, and AddLogToDatabase
 * writes it, takes the id the database assigns and puts the converted model at the top of the
 * list. Delete and cleanup methods remove rows from the database first and drop an entry from the
 * list only after that succeeds. Every change to the list happens under one lock object.
 */
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.IO;
using WindowsBackUp.Models.BackupBindingData;
using WindowsBackUp.Models.Conversion.BackupLog;
using WindowsBackUp.Models.BackupDataBase;
using WindowsBackUp.Models.Enums;

namespace WindowsBackUp.Manager
{
    /// <summary>
    /// Backup日志管理器
    /// 核心功能：
    /// 1. 日志的CRUD操作
    /// 2. 与数据库联动
    /// 3. UI绑定支持
    /// 4. 日志过滤和查询
    ///
    /// 设计说明：
    /// - 维护_logCollection作为UI绑定的数据源
    /// - 提供异步方法操作日志
    /// - 与数据库同步更新
    /// - 支持任务详情的联动查询
    /// </summary>
    public sealed class BackupLogManager : IDisposable
    {
        // ==================== 单例实现 ====================
        private static readonly Lazy<BackupLogManager> _instance =
            new Lazy<BackupLogManager>(() => new BackupLogManager());

        /// <summary>
        /// Lazy&lt;T&gt; with its default thread-safe mode runs the private constructor once, on
        /// first access, so every caller shares one list and one lock.
        /// </summary>
        public static BackupLogManager Instance => _instance.Value;

        /// <summary>
        /// Database gateway used for every read, insert and delete; the shared helper instance is
        /// taken once in the constructor.
        /// </summary>
        private readonly BackupDataAccessHelper _dataAccessHelper;
        /// <summary>
        /// Guards every write to _logCollection and the one-time load in EnsureInitialized, so
        /// concurrent adds, deletes and reloads don't interleave on the list.
        /// </summary>
        private readonly object _lockObject = new object();
        /// <summary>
        /// Kept in descending Id order by the loaders, while AddLogToDatabase inserts at index 0;
        /// the instance is never replaced, so bindings held on it stay valid across reloads.
        /// </summary>
        private readonly ObservableCollection<BackupLogModel> _logCollection;
        private bool _disposed = false;
        /// <summary>
        /// Set only after a load has filled the list; RefreshAsync reloads without touching it.
        /// </summary>
        private bool _isInitialized = false;

        // ==================== 构造函数 ====================
        private BackupLogManager()
        {
            // The constructor does no database work; loading waits for the first read or for
            // InitializeAsync.
            _dataAccessHelper = BackupDataAccessHelper.Instance;
            _logCollection = new ObservableCollection<BackupLogModel>();
        }

        // ==================== 基础属性 ====================
        /// <summary>
        /// 日志集合（供UI绑定使用）
        /// </summary>
        public ObservableCollection<BackupLogModel> LogCollection
        {
            get
            {
                // Triggers the blocking first load, so the first read of this property can throw
                // the InvalidOperationException raised by EnsureInitialized.
                EnsureInitialized();
                return _logCollection;
            }
        }

        /// <summary>
        /// 日志数量
        /// </summary>
        public int LogCount => _logCollection?.Count ?? 0;

        /// <summary>
        /// 是否已初始化
        /// </summary>
        public bool IsInitialized => _isInitialized;

        // ==================== 初始化方法 ====================
        /// <summary>
        /// 确保已初始化（私有方法）
        /// </summary>
        private void EnsureInitialized()
        {
            // Unlocked fast path: once loaded, later reads skip the lock entirely.
            if (_isInitialized)
                return;

            lock (_lockObject)
            {
                // Second check inside the lock: a thread that waited while another finished
                // loading returns here instead of loading the list a second time.
                if (_isInitialized)
                    return;

                try
                {
                    // Clearing first means that a retry after a failed attempt starts from an
                    // empty list rather than adding to leftovers.
                    _logCollection.Clear();
                    // Blocks the calling thread until the asynchronous load finishes, because a
                    // property getter can't await.
                    var logs = Task.Run(() => LoadAllLogsFromDatabase()).GetAwaiter().GetResult();
                    foreach (var log in logs)
                    {
                        _logCollection.Add(log);
                    }
                    // Set only after every row was added, so a thrown load leaves the flag false
                    // and the next access tries again.
                    _isInitialized = true;
                }
                catch (Exception ex)
                {
                    // The cause's message is appended to a resource text and the original
                    // exception is kept as the inner exception.
                    throw new InvalidOperationException(StringResources.eco(1380033486) + ex.Message, ex);
                }
            }
        }

        /// <summary>
        /// 初始化日志管理器（公共方法）
        /// </summary>
        public async Task InitializeAsync()
        {
            if (_isInitialized)
                return;

            try
            {
                // The load runs outside the lock because a lock can't span an await; only the swap
                // into the list is locked.
                var logs = await LoadAllLogsFromDatabase();
                lock (_lockObject)
                {
                    // If EnsureInitialized filled the list while this load was in flight, clearing
                    // here replaces those entries instead of duplicating them.
                    _logCollection.Clear();
                    foreach (var log in logs)
                    {
                        _logCollection.Add(log);
                    }
                    _isInitialized = true;
                }
            }
            catch (Exception ex)
            {
                throw new InvalidOperationException(StringResources.eco(1380033061) + ex.Message, ex);
            }
        }

        /// <summary>
        /// 从数据库加载所有日志
        /// </summary>
        private async Task<List<BackupLogModel>> LoadAllLogsFromDatabase()
        {
            // Only the rows returned for the arguments 0 and 100 are loaded; entries outside that
            // result never reach the list until they are added again through this class.
            var logInfos = await _dataAccessHelper.GetAllTaskLogsAsync(0, 100);
            var logs = new List<BackupLogModel>();

            foreach (var logInfo in logInfos)
            {
                // Conversions run one after another, and each may make up to two more database
                // calls for task and document details.
                var logModel = await ConvertToBackupLogModel(logInfo);
                logs.Add(logModel);
            }

            // Newest first by Id: ids 3, 7 and 5 come out as 7, 5, 3, the order that
            // AddLogToDatabase keeps by inserting at index 0.
            return logs.OrderByDescending(l => l.Id).ToList();
        }

        // ==================== 数据转换方法 ====================
        /// <summary>
        /// 转换BackupTaskLogInfo为BackupLogModel
        /// </summary>
        private async Task<BackupLogModel> ConvertToBackupLogModel(BackupTaskLogInfo logInfo)
        {
            // Copies every stored column one to one; TaskInfo, DocumentInfo and BackupFileName are
            // derived below.
            var model = new BackupLogModel
            {
                Id = logInfo.Id,
                TaskId = logInfo.TaskId,
                DocumentId = logInfo.DocumentId,
                OperateTime = logInfo.OperateTime,
                BackupFilePath = logInfo.BackupFilePath,
                BackupFileSize = logInfo.BackupFileSize,
                ExcuteStatus = logInfo.ExcuteStatus,
                FailedCause = logInfo.FailedCause,
                RestoreType = logInfo.RestoreType,
                RestorePath = logInfo.RestorePath,
                BackupOrRestoreCompleteness = logInfo.BackupOrRestoreCompleteness,
                DataDescription = logInfo.DataDescription,
                FailedFilePath_Collection = logInfo.FailedFilePath_Collection
            };

            // 加载任务详情
            if (logInfo.TaskId > 0)
            {
                // A failed task lookup is swallowed, so the entry is still shown and TaskInfo
                // keeps its default value; a TaskId of zero or less skips the lookup.
                try
                {
                    model.TaskInfo = await _dataAccessHelper.GetBackupTaskAsync(logInfo.TaskId);
                }
                catch { }
            }

            // 加载文档详情
            if (logInfo.DocumentId > 0)
            {
                // Same rule for documents: a failed lookup leaves DocumentInfo unset without
                // dropping the entry.
                try
                {
                    model.DocumentInfo = await _dataAccessHelper.GetSpecifiedSuccessDocumentsByDocumentIdAsync(logInfo.DocumentId);
                }
                catch { }
            }

            // 生成备份文件名（从路径提取）
            if (!string.IsNullOrEmpty(logInfo.BackupFilePath))
            {
                // Keeps only the last path segment, for example "C:\Backups\set1.zip" becomes
                // "set1.zip"; a null or empty path leaves BackupFileName unset.
                model.BackupFileName = Path.GetFileName(logInfo.BackupFilePath);
            }

            return model;
        }

        // ==================== CRUD操作方法 ====================
        /// <summary>
        /// 添加创建备份任务日志
        /// </summary>
        public async Task AddCreateBackupLogAsync(long taskId, string backupFilePath, long backupFileSize)
        {
            // Creation entries carry no DocumentId, so the later conversion skips the document
            // lookup when that id stays at zero.
            var logInfo = new BackupTaskLogInfo
            {
                TaskId = taskId,
                BackupFilePath = backupFilePath,
                BackupFileSize = backupFileSize,
                OperateTime = TimeConverter.GetNow(),
                ExcuteStatus = BackupLogType.CreateBackupTask
            };

            // The wrapped InvalidOperationException from AddLogToDatabase reaches the caller
            // unchanged through the await.
            await AddLogToDatabase(logInfo);
        }

        /// <summary>
        /// 添加执行备份任务成功日志
        /// </summary>
        public async Task AddBackupSuccessLogAsync(
            long taskId,
            long documentId,
            string backupFilePath,
            long backupFileSize,
            string backupCompleteness,
            List<string> failedPaths = null)
        {
            // A null or empty failedPaths list is stored as an empty dictionary rather than null.
            var logInfo = new BackupTaskLogInfo
            {
                TaskId = taskId,
                DocumentId = documentId,
                BackupFilePath = backupFilePath,
                BackupFileSize = backupFileSize,
                OperateTime = TimeConverter.GetNow(),
                ExcuteStatus = BackupLogType.ExecuteBackupTaskSuccess,
                BackupOrRestoreCompleteness = backupCompleteness,
                FailedFilePath_Collection = ConvertFailedPathsToDict(failedPaths)
            };

            await AddLogToDatabase(logInfo);
        }

        /// <summary>
        /// 添加执行备份任务失败日志
        /// </summary>
        public async Task AddBackupFailedLogAsync(
            long taskId,
            string backupFilePath,
            long backupFileSize,
            ErrorCode failedCause,
            List<string> failedPaths = null)
        {
            // The failure reason goes into FailedCause, and BackupOrRestoreCompleteness isn't set
            // for failed backups.
            var logInfo = new BackupTaskLogInfo
            {
                TaskId = taskId,
                BackupFilePath = backupFilePath,
                BackupFileSize = backupFileSize,
                OperateTime = TimeConverter.GetNow(),
                ExcuteStatus = BackupLogType.ExecuteBackupTaskFailed,
                FailedCause = failedCause,
                FailedFilePath_Collection = ConvertFailedPathsToDict(failedPaths)
            };

            await AddLogToDatabase(logInfo);
        }

        /// <summary>
        /// 添加执行恢复任务成功日志
        /// </summary>
        public async Task AddRestoreBackupSuccessLogAsync(
            long taskId,
            long documentId,
            int restoreType,
            string restorePath,
            string restoreCompleteness,
            string backupFilePath,
            List<string> failedPaths = null)
        {
            // Restore entries reuse BackupFilePath for the archive that was restored but record no
            // file size.
            var logInfo = new BackupTaskLogInfo
            {
                TaskId = taskId,
                DocumentId = documentId,
                RestoreType = restoreType,
                RestorePath = restorePath,
                BackupOrRestoreCompleteness = restoreCompleteness,
                BackupFilePath = backupFilePath,
                OperateTime = TimeConverter.GetNow(),
                ExcuteStatus = BackupLogType.ExecuteRestoreTaskSuccess,
                FailedFilePath_Collection = ConvertFailedPathsToDict(failedPaths)
            };

            await AddLogToDatabase(logInfo);
        }

        /// <summary>
        /// 添加执行恢复任务失败日志
        /// </summary>
        public async Task AddRestoreBackupFailedLogAsync(
            long taskId,
            long documentId,
            int restoreType,
            string restorePath,
            string backupFilePath,
            ErrorCode failedCause,
            List<string> failedPaths = null)
        {
            // Like the success entry, except that FailedCause replaces the completeness text.
            var logInfo = new BackupTaskLogInfo
            {
                TaskId = taskId,
                DocumentId = documentId,
                RestoreType = restoreType,
                RestorePath = restorePath,
                BackupFilePath = backupFilePath,
                FailedCause = failedCause,
                OperateTime = TimeConverter.GetNow(),
                ExcuteStatus = BackupLogType.ExecuteRestoreTaskFailed,
                FailedFilePath_Collection = ConvertFailedPathsToDict(failedPaths)
            };

            await AddLogToDatabase(logInfo);
        }

        /// <summary>
        /// 添加删除备份文档成功日志
        /// </summary>
        public async Task AddDeleteDocumentSuccessLogAsync(
            long taskId,
            long documentId,
            string file_path,
            long file_size)
        {
            // Records the removed file's path and size so that the entry still describes the
            // document after it is gone.
            var logInfo = new BackupTaskLogInfo
            {
                TaskId = taskId,
                DocumentId = documentId,
                BackupFilePath = file_path,
                BackupFileSize = file_size,
                OperateTime = TimeConverter.GetNow(),
                ExcuteStatus = BackupLogType.DeleteBackupSuccessDoccument
            };

            await AddLogToDatabase(logInfo);
        }

        /// <summary>
        /// 添加删除备份文档失败日志
        /// </summary>
        public async Task AddDeleteDocumentFailedLogAsync(
            long taskId,
            long documentId,
            ErrorCode failedCause)
        {
            // No path or size is recorded; the entry identifies the document only by TaskId and
            // DocumentId.
            var logInfo = new BackupTaskLogInfo
            {
                TaskId = taskId,
                DocumentId = documentId,
                FailedCause = failedCause,
                OperateTime = TimeConverter.GetNow(),
                ExcuteStatus = BackupLogType.DeleteBackupFailDoccument
            };

            await AddLogToDatabase(logInfo);
        }

        /// <summary>
        /// 添加用户导入备份文档日志
        /// </summary>
        public async Task AddUserImportLogAsync(
            string backupFilePath,
            long backupFileSize,
            int restoreType,
            string restorePath,
            ErrorCode failedCause = ErrorCode.None)
        {
            // TaskId and DocumentId aren't assigned, so neither detail lookup runs unless the
            // class gives them values. FailedCause defaults to ErrorCode.None, which lets one
            // method record both successful and failed imports.
            var logInfo = new BackupTaskLogInfo
            {
                BackupFilePath = backupFilePath,
                BackupFileSize = backupFileSize,
                RestoreType = restoreType,
                RestorePath = restorePath,
                FailedCause = failedCause,
                OperateTime = TimeConverter.GetNow(),
                ExcuteStatus = BackupLogType.UserImport
            };

            await AddLogToDatabase(logInfo);
        }

        // ==================== 同步版本 ====================
        /// <summary>
        /// 同步添加创建备份任务日志
        /// </summary>
        public void AddCreateBackupLog(long taskId, string backupFilePath, long backupFileSize)
        {
            // Wait() blocks the caller and wraps any failure in an AggregateException, unlike the
            // delete wrappers, which rethrow the InvalidOperationException itself.
            AddCreateBackupLogAsync(taskId, backupFilePath, backupFileSize).Wait();
        }

        /// <summary>
        /// 同步添加执行备份任务成功日志
        /// </summary>
        public void AddBackupSuccessLog(
            long taskId,
            long documentId,
            string backupFilePath,
            long backupFileSize,
            string backupCompleteness,
            List<string> failedPaths = null)
        {
            // Blocks until the entry is stored and listed; failures arrive wrapped in an
            // AggregateException.
            AddBackupSuccessLogAsync(taskId, documentId, backupFilePath, backupFileSize, backupCompleteness, failedPaths).Wait();
        }

        /// <summary>
        /// 同步添加执行备份任务失败日志
        /// </summary>
        public void AddBackupFailedLog(
            long taskId,
            string backupFilePath,
            long backupFileSize,
            ErrorCode failedCause,
            List<string> failedPaths = null)
        {
            // Same blocking pattern; the failure cause and paths pass through unchanged.
            AddBackupFailedLogAsync(taskId, backupFilePath, backupFileSize, failedCause, failedPaths).Wait();
        }

        /// <summary>
        /// 同步添加执行恢复任务成功日志
        /// </summary>
        public void AddRestoreBackupSuccessLog(
            long taskId,
            long documentId,
            int restoreType,
            string restorePath,
            string restoreCompleteness,
            string backupFilePath,
            List<string> failedPaths = null)
        {
            // Blocks on the asynchronous restore-success call; its exceptions come out wrapped.
            AddRestoreBackupSuccessLogAsync(taskId, documentId, restoreType, restorePath, restoreCompleteness, backupFilePath, failedPaths).Wait();
        }

        /// <summary>
        /// 同步添加执行恢复任务失败日志
        /// </summary>
        public void AddRestoreBackupFailedLog(
            long taskId,
            long documentId,
            int restoreType,
            string restorePath,
            string backupFilePath,
            ErrorCode failedCause,
            List<string> failedPaths = null)
        {
            // Blocks on the asynchronous restore-failure call; its exceptions come out wrapped.
            AddRestoreBackupFailedLogAsync(taskId, documentId, restoreType, restorePath, backupFilePath, failedCause, failedPaths).Wait();
        }

        /// <summary>
        /// 同步添加删除备份文档成功日志
        /// </summary>
        public void AddDeleteDocumentSuccessLog(
            long taskId,
            long documentId,
            string file_path,
            long file_size)
        {
            // Blocks until the deletion entry is written and inserted at the top of the list.
            AddDeleteDocumentSuccessLogAsync(taskId, documentId, file_path, file_size).Wait();
        }

        /// <summary>
        /// 同步添加删除备份文档失败日志
        /// </summary>
        public void AddDeleteDocumentFailedLog(
            long taskId,
            long documentId,
            ErrorCode failedCause)
        {
            // Blocks on the asynchronous call; catching InvalidOperationException directly won't
            // see its errors, which arrive inside an AggregateException.
            AddDeleteDocumentFailedLogAsync(taskId, documentId, failedCause).Wait();
        }

        /// <summary>
        /// 同步添加用户导入备份文档日志
        /// </summary>
        public void AddUserImportLog(
            string backupFilePath,
            long backupFileSize,
            int restoreType,
            string restorePath,
            ErrorCode failedCause = ErrorCode.None)
        {
            // Blocks on the import call; the optional cause keeps its None default when omitted.
            AddUserImportLogAsync(backupFilePath, backupFileSize, restoreType, restorePath, failedCause).Wait();
        }

        // ==================== 删除操作 ====================
        /// <summary>
        /// 根据任务ID删除日志
        /// </summary>
        public async Task<int> DeleteLogsByTaskIdAsync(long taskId)
        {
            try
            {
                // The database delete runs first; if it throws, the in-memory list is left as it
                // was.
                var deletedCount = await _dataAccessHelper.DeleteTaskLogsByTaskIdAsync(taskId);

                lock (_lockObject)
                {
                    // The matches are copied to a list before removal, because removing from an
                    // ObservableCollection while enumerating it would throw.
                    var filteredLogs = _logCollection.Where(l => l.TaskId == taskId).ToList();
                    foreach (var log in filteredLogs)
                    {
                        _logCollection.Remove(log);
                    }
                }

                // Returns the database's count, which can differ from the number of list entries
                // removed when the list holds fewer rows than the table.
                return deletedCount;
            }
            catch (Exception ex)
            {
                throw new InvalidOperationException(string.Format(StringResources.eco(1380033040), taskId, ex.Message), ex);
            }
        }

        /// <summary>
        /// 根据文档ID删除日志
        /// </summary>
        public async Task<int> DeleteLogsByDocumentIdAsync(long documentId)
        {
            try
            {
                // Database first, then the list, with the same snapshot-then-remove pattern as the
                // task-id variant.
                var deletedCount = await _dataAccessHelper.DeleteTaskLogsByDocumentIdAsync(documentId);

                lock (_lockObject)
                {
                    var filteredLogs = _logCollection.Where(l => l.DocumentId == documentId).ToList();
                    foreach (var log in filteredLogs)
                    {
                        _logCollection.Remove(log);
                    }
                }

                return deletedCount;
            }
            catch (Exception ex)
            {
                throw new InvalidOperationException(string.Format(StringResources.eco(1380033202), documentId, ex.Message), ex);
            }
        }

        /// <summary>
        /// 根据日志ID列表删除日志
        /// </summary>
        public async Task<int> DeleteLogsByIdsAsync(List<long> logIds)
        {
            // A null or empty list returns 0 without touching the database.
            if (logIds == null || logIds.Count == 0)
                return 0;

            int deletedCount = 0;

            foreach (var logId in logIds)
            {
                try
                {
                    var success = await _dataAccessHelper.DeleteTaskLogAsync(logId);
                    // An entry leaves the list only when the database reports success, so the list
                    // never drops a row that still exists.
                    if (success)
                    {
                        lock (_lockObject)
                        {
                            var logToRemove = _logCollection.FirstOrDefault(l => l.Id == logId);
                            if (logToRemove != null)
                            {
                                _logCollection.Remove(logToRemove);
                            }
                        }
                        // Counted even when the id wasn't in the list, since the database row was
                        // removed.
                        deletedCount++;
                    }
                }
                catch
                {
                    // A failure on one id is skipped and the loop goes on: for ids 1, 2 and 3,
                    // where 2 throws, the method returns 2 and entry 2 stays listed.
                    continue;
                }
            }

            return deletedCount;
        }

        /// <summary>
        /// 清空指定状态的日志
        /// </summary>
        public async Task<int> DeleteLogsByStatusAsync(BackupLogType status)
        {
            try
            {
                // Reads the in-memory list without EnsureInitialized; before the first load the
                // list is empty, so this returns 0 and deletes nothing.
                var logsToDelete = _logCollection
                    .Where(l => l.ExcuteStatus == status)
                    .Select(l => l.Id)
                    .ToList();

                if (logsToDelete.Count == 0)
                    return 0;

                // Per-id failures are absorbed inside DeleteLogsByIdsAsync, so the wrapping catch
                // here sees only errors from building the id list.
                return await DeleteLogsByIdsAsync(logsToDelete);
            }
            catch (Exception ex)
            {
                throw new InvalidOperationException(string.Format(StringResources.eco(1380033095), status, ex.Message), ex);
            }
        }

        /// <summary>
        /// 同步根据任务ID删除日志
        /// </summary>
        public int DeleteLogsByTaskId(long taskId)
        {
            // GetAwaiter().GetResult() rethrows the InvalidOperationException itself rather than
            // an AggregateException.
            return DeleteLogsByTaskIdAsync(taskId).GetAwaiter().GetResult();
        }

        /// <summary>
        /// 同步根据文档ID删除日志
        /// </summary>
        public int DeleteLogsByDocumentId(long documentId)
        {
            // Blocks until the database delete and the list update both finish.
            return DeleteLogsByDocumentIdAsync(documentId).GetAwaiter().GetResult();
        }

        /// <summary>
        /// 同步根据日志ID列表删除日志
        /// </summary>
        public int DeleteLogsByIds(List<long> logIds)
        {
            // Returns the count of successful deletions; failed ids are silently left in place.
            return DeleteLogsByIdsAsync(logIds).GetAwaiter().GetResult();
        }

        /// <summary>
        /// 同步清空指定状态的日志
        /// </summary>
        public int DeleteLogsByStatus(BackupLogType status)
        {
            // Blocks on the status delete, which acts only on entries already in the list.
            return DeleteLogsByStatusAsync(status).GetAwaiter().GetResult();
        }

        // ==================== 查询操作 ====================
        /// <summary>
        /// 获取指定任务的日志
        /// </summary>
        public List<BackupLogModel> GetLogsByTaskId(long taskId)
        {
            // Loads the list on first use so the filter has data to work on.
            EnsureInitialized();
            // Returns a new list, so the caller can change it without affecting the bound
            // collection.
            return _logCollection
                .Where(l => l.TaskId == taskId)
                .OrderByDescending(l => l.Id)
                .ToList();
        }

        /// <summary>
        /// 获取指定状态的日志
        /// </summary>
        public List<BackupLogModel> GetLogsByStatus(BackupLogType status)
        {
            EnsureInitialized();
            // Snapshot of entries with the given status, newest first by Id.
            return _logCollection
                .Where(l => l.ExcuteStatus == status)
                .OrderByDescending(l => l.Id)
                .ToList();
        }

        /// <summary>
        /// 获取时间范围内的日志
        /// </summary>
        public List<BackupLogModel> GetLogsByTimeRange(DateTime startTime, DateTime endTime)
        {
            EnsureInitialized();
            // Both bounds are converted through local-to-UTC seconds, and both ends of the range
            // are inclusive.
            var startTimestamp = ConvertToUnixTimestamp(startTime);
            var endTimestamp = ConvertToUnixTimestamp(endTime);

            return _logCollection
                .Where(l => l.OperateTime >= startTimestamp && l.OperateTime <= endTimestamp)
                .OrderByDescending(l => l.Id)
                .ToList();
        }

        /// <summary>
        /// 刷新日志数据（从数据库重新加载）
        /// </summary>
        public async Task RefreshAsync()
        {
            // Loads outside the lock, then replaces the contents in place so that existing
            // bindings see the reset. _isInitialized is left untouched, so a refresh before the
            // first load is followed by another full load on first access.
            var logs = await LoadAllLogsFromDatabase();
            lock (_lockObject)
            {
                _logCollection.Clear();
                foreach (var log in logs)
                {
                    _logCollection.Add(log);
                }
            }
        }

        /// <summary>
        /// 清理过期的日志
        /// </summary>
        public async Task<int> CleanupLogsBeforeAsync(DateTime cutoffTime)
        {
            var cutoffTimestamp = ConvertToUnixTimestamp(cutoffTime);
            // Copied to a list first, because the loop below removes items from the collection
            // being filtered.
            var expiredLogs = _logCollection
                .Where(l => l.OperateTime < cutoffTimestamp)
                .ToList();

            int deletedCount = 0;

            foreach (var log in expiredLogs)
            {
                try
                {
                    // Deletes one row at a time; a false result or an exception leaves the entry
                    // both listed and stored.
                    var success = await _dataAccessHelper.DeleteTaskLogAsync(log.Id);
                    if (success)
                    {
                        lock (_lockObject)
                        {
                            // Removes by reference, which works because expiredLogs holds the same
                            // model objects as the collection.
                            _logCollection.Remove(log);
                        }
                        deletedCount++;
                    }
                }
                catch
                {
                    // Failures are skipped, so the return value counts only entries removed from
                    // both places.
                    continue;
                }
            }

            return deletedCount;
        }

        // ==================== 私有辅助方法 ====================
        /// <summary>
        /// 添加日志到数据库并更新UI
        /// </summary>
        private async Task AddLogToDatabase(BackupTaskLogInfo logInfo)
        {
            try
            {
                // The database assigns the id, which is written back into logInfo before the
                // conversion copies it to the model.
                var newId = await _dataAccessHelper.CreateTaskLogAsync(logInfo);
                logInfo.Id = newId;

                // The conversion may run the task and document lookups, so adding an entry costs
                // up to three database calls.
                var logModel = await ConvertToBackupLogModel(logInfo);

                lock (_lockObject)
                {
                    // Index 0 puts the new entry at the top, matching the newest-first order of
                    // the loaders when the new id is the largest.
                    _logCollection.Insert(0, logModel);
                }
            }
            catch (Exception ex)
            {
                // The row may already be stored when a later step throws; the wrapper appends the
                // inner message to a resource text.
                throw new InvalidOperationException(StringResources.eco(1380033177) + ex.Message, ex);
            }
        }

        /// <summary>
        /// 转换失败文件路径列表为字典
        /// </summary>
        private Dictionary<int, string> ConvertFailedPathsToDict(List<string> failedPaths)
        {
            if (failedPaths == null || failedPaths.Count == 0)
            {
                // Always returns a dictionary, never null, so the stored collection is empty
                // rather than missing.
                return new Dictionary<int, string>();
            }

            var dict = new Dictionary<int, string>();
            for (int i = 0; i < failedPaths.Count; i++)
            {
                // Keys are list positions: ["a.doc", "b.doc"] becomes {0: "a.doc", 1: "b.doc"}; a
                // repeated path keeps both of its positions.
                dict[i] = failedPaths[i];
            }
            return dict;
        }

        /// <summary>
        /// 转换DateTime为Unix时间戳
        /// </summary>
        private long ConvertToUnixTimestamp(DateTime dateTime)
        {
            var unixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            // Unspecified-kind values are treated as local time by ToUniversalTime; 1970-01-01
            // 00:01:00 UTC gives 60, and fractional seconds are truncated by the cast.
            return (long)(dateTime.ToUniversalTime() - unixEpoch).TotalSeconds;
        }

        /// <summary>
        /// 转换Unix时间戳为DateTime
        /// </summary>
        private DateTime ConvertFromUnixTimestamp(long unixTimestamp)
        {
            var unixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            // The reverse direction, returned in local time: 60 becomes one minute past the epoch,
            // shown in the machine's time zone.
            return unixEpoch.AddSeconds(unixTimestamp).ToLocalTime();
        }

        // ==================== 日志时间格式化方法 ====================
        /// <summary>
        /// 格式化日志时间
        /// </summary>
        public string FormatLogTime(long unixTimestamp)
        {
            // Formats in local time using the pattern held in the string resources.
            return ConvertFromUnixTimestamp(unixTimestamp).ToString(StringResources.eco(1379992277));
        }

        /// <summary>
        /// 获取日志时间
        /// </summary>
        public DateTime GetLogDateTime(long unixTimestamp)
        {
            // Same local-time conversion as FormatLogTime, without formatting.
            return ConvertFromUnixTimestamp(unixTimestamp);
        }

        // ==================== 资源释放 ====================
        private void ThrowIfDisposed()
        {
            if (_disposed)
                throw new ObjectDisposedException(StringResources.eco(1380033427));
        }

        public void Dispose()
        {
            // Dispose(true) only sets the flag; the list and the data helper stay usable
            // afterwards.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            // Repeated calls change nothing once the flag is set.
            if (!_disposed && disposing)
            {
                _disposed = true;
            }
        }

        /// <summary>
        /// Reflects only whether Dispose has been called.
        /// </summary>
        public bool IsDisposed => _disposed;
    }
}
