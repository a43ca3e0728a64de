using NLog;

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

using WindowsBackUp.Helper;
using WindowsBackUp.Manager;
using WindowsBackUp.Models;
using WindowsBackUp.Models.BackupBindingData;
using WindowsBackUp.Models.BackupDataBase;
using WindowsBackUp.Models.Enums;

namespace WindowsBackUp.Manager
{
    /// <summary>
    /// BackupLogManager - 备份日志管理器
    /// 设计说明：
    /// - 采用单例模式，全局唯一实例，通过 Instance 属性访问
    /// - 新增日志时先写入数据库，再转换为显示模型并插入内存集合的最前面
    /// - 内存集合在首次访问时从数据库加载，按操作时间降序排列
    /// - 删除日志时同时从数据库和内存集合中移除
    /// - 操作时间以Unix时间戳（秒）保存，可通过FormatLogTime格式化显示
    /// </summary>
    public sealed class BackupLogManager : IDisposable
    {
        #region 单例模式与成员变量

        /// <summary>
        /// 延迟创建的唯一实例，在第一次访问Instance时才进行初始化
        /// </summary>
        private static readonly Lazy<BackupLogManager> _instance = new Lazy<BackupLogManager>(() => new BackupLogManager());
                
        /// <summary>
        /// 私有构造函数，确保只能通过Instance属性访问实例
        /// </summary>
        private BackupLogManager()
        {
            // The collection starts empty and is filled only by EnsureInitialized, InitializeAsync
            // or RefreshAsync.
            _dataAccessHelper = BackupDataAccessHelper.Instance;
            _logCollection = new ObservableCollection<BackupLogModel>();
        }       

        /// <summary>
        /// 核心数据访问组件
        /// </summary>
        private readonly BackupDataAccessHelper _dataAccessHelper;

        /// <summary>
        /// 内存缓存集合
        /// </summary>
        private readonly ObservableCollection<BackupLogModel> _logCollection;

        /// <summary>
        /// 释放状态标志
        /// </summary>
        private bool _disposed = false;

        /// <summary>
        /// 初始化状态标志
        /// </summary>
        private bool _isInitialized = false;

        /// <summary>
        /// 线程安全锁对象
        /// </summary>
        private readonly object _lockObject = new object();
       
        /// <summary>
        /// 备份日志管理器的唯一实例访问点
        /// </summary>
        public static BackupLogManager Instance => _instance.Value;

        #endregion   

        #region 公共属性与方法

        /// <summary>
        /// 获取日志集合
        /// </summary>
        public ObservableCollection<BackupLogModel> LogCollection 
        { 
            get 
            {
                // The first read of the collection loads from the database and blocks. This getter
                // can throw InvalidOperationException if that load fails.
                EnsureInitialized();
                return _logCollection;
            }
        }
        
        /// <summary>
        /// 获取日志总数
        /// </summary>
        public int LogCount
        {
            get
            {
                // Does not trigger loading. Before initialization this reports 0 even when the
                // database holds entries.
                return _logCollection?.Count ?? 0;
            }
        }
        
        /// <summary>
        /// 检查是否已初始化
        /// </summary>
        public bool IsInitialized => _isInitialized;

        /// <summary>
        /// 确保已初始化（延迟加载）
        /// </summary>
        private void EnsureInitialized()
        {
            if (_isInitialized) return;
            
            lock (_lockObject)
            {
                // The second check inside the lock keeps two first callers from both loading. The
                // unlocked check above only skips the lock once loading is done.
                if (_isInitialized) return;
                
                // GetAwaiter().GetResult() blocks on the async load while the lock is held and
                // rethrows the original exception rather than an AggregateException, so the catch
                // below wraps the real cause.
                try
                {
                    // 清空内存集合
                    _logCollection.Clear();
                    
                    // 加载数据库日志记录到内存集合
                    var logs = Task.Run(() => LoadAllLogsFromDatabase()).GetAwaiter().GetResult();
                    foreach (var log in logs)
                    {
                        _logCollection.Add(log);
                    }
                    
                    // The flag is set only after every entry has been added. A failed load leaves
                    // it false, so the next access clears the collection and tries again.
                    _isInitialized = true;
                }
                catch (Exception ex)
                {
                    // Every load failure surfaces as InvalidOperationException, with the original
                    // exception kept as InnerException.
                    throw new InvalidOperationException($"备份日志管理器初始化失败：{ex.Message}", ex);
                }
            }
        }
        
        /// <summary>
        /// 初始化备份日志管理器（外部调用）
        /// </summary>
        public async Task InitializeAsync()
        {
            // The database read runs outside the lock, so two concurrent calls can both load. Each
            // one clears and refills under the lock, so the last one to finish decides the
            // contents, and both read the same data.
            if (_isInitialized) return;
            
            try
            {
                // 从数据库加载日志记录
                var logs = await LoadAllLogsFromDatabase();

                // Clearing and refilling under the lock keeps locked inserts and deletes from
                // interleaving with the reload.
                lock (_lockObject)
                {
                    // 清空内存集合
                    _logCollection.Clear();
                    
                    // 加载数据库日志记录到内存集合
                    foreach (var log in logs)
                    {
                        _logCollection.Add(log);
                    }
                    
                    _isInitialized = true;
                }
            }
            catch (Exception ex)
            {
                throw new InvalidOperationException($"备份日志管理器初始化失败：{ex.Message}", ex);
            }
        }
        
        /// <summary>
        /// 从数据库加载所有日志记录
        /// </summary>
        private async Task<List<BackupLogModel>> LoadAllLogsFromDatabase()
        {
            // 从数据库获取日志记录
            var logs = await _dataAccessHelper.GetAllTaskLogsAsync(0, 100);
            var result = new List<BackupLogModel>();
            
            // Entries are converted one at a time, and each one awaits its own task and document
            // lookups. Load time grows with the number of entries.
            foreach (var log in logs)
            {
                result.Add(await ConvertToBackupLogModel(log));
            }
            
            // 按操作时间降序排序
            return result.OrderByDescending(x => x.OperateTime).ToList();
        }
       
        /// <summary>
        /// 将日志写入数据库并插入内存集合
        /// </summary>
        private async Task AddLogToDatabase(BackupTaskLogInfo logInfo)
        {
            try
            {       
                // 写到数据库中
                long logId = await _dataAccessHelper.CreateTaskLogAsync(logInfo);
                // The database id is copied onto logInfo before conversion. This way the in-memory
                // model carries the same Id that DeleteLogsByIdsAsync and CleanupLogsBeforeAsync
                // later delete by.
                logInfo.Id = logId;

                // 转换为显示模型并插入到集合最前面
                var model = await ConvertToBackupLogModel(logInfo);
                lock (_lockObject)
                {
                    // New entries go to index 0, so the list stays newest-first without
                    // re-sorting, because every Add method stamps OperateTime with the current
                    // time.
                    _logCollection.Insert(0, model);
                }
            }
            catch (Exception ex)
            {
                // A failed database write throws before anything is inserted into memory, so
                // memory never holds an entry without a database id.
                throw new InvalidOperationException($"添加日志记录失败：{ex.Message}", ex);
            }
        }
        #endregion

        #region 公共方法 - 日志添加

        /// <summary>
        /// 添加创建备份任务日志
        /// </summary>
        /// <param name="taskId">备份任务ID</param>
        /// <param name="backupFilePath">备份文件路径</param>
        /// <param name="backupFileSize">备份文件大小</param>
        public async Task AddCreateBackupLogAsync(long taskId, string backupFilePath, long backupFileSize)
        {           
            // Each add method stamps OperateTime itself with the current Unix time in seconds, so
            // callers cannot set an entry's time.
            var logInfo = new BackupTaskLogInfo
            {
                TaskId = taskId,
                BackupFilePath = backupFilePath,
                BackupFileSize = backupFileSize,
                OperateTime = FileNameValidator.UnixTimeNow(),
                ExcuteStatus = BackupLogType.CreateBackupTask
            };
            await AddLogToDatabase(logInfo);
        }

        /// <summary>
        /// 添加备份任务执行成功日志
        /// </summary>
        /// <param name="taskId">备份任务ID</param>
        /// <param name="documentId">备份档案ID</param>
        /// <param name="backupFilePath">备份文件路径</param>
        /// <param name="backupFileSize">备份文件大小</param>
        /// <param name="backupCompleteness">备份完整度</param>
        /// <param name="failedPaths">失败路径列表</param>
        public async Task AddBackupSuccessLogAsync(long taskId, long documentId, string backupFilePath, long backupFileSize, string backupCompleteness, List<string> failedPaths = null)
        {
            // FailedFilePath_Collection always gets a dictionary, which is empty when failedPaths
            // is null or empty. Models created here never hold null for it.
            var logInfo = new BackupTaskLogInfo
            {
                TaskId = taskId,
                DocumentId = documentId,
                BackupFilePath = backupFilePath,
                BackupFileSize = backupFileSize,
                OperateTime = FileNameValidator.UnixTimeNow(),
                ExcuteStatus = BackupLogType.ExecuteBackupTaskSuccess,
                BackupOrRestoreCompleteness = backupCompleteness,
                FailedFilePath_Collection = ConvertFailedPathsToDict(failedPaths)
            };
            await AddLogToDatabase(logInfo);
        }

        /// <summary>
        /// 添加备份任务执行失败日志
        /// </summary>
        /// <param name="taskId">备份任务ID</param>
        /// <param name="backupFilePath">备份文件路径</param>
        /// <param name="backupFileSize">备份文件大小</param>
        /// <param name="failedCause">失败原因</param>
        /// <param name="failedPaths">失败路径列表</param>
        public async Task AddBackupFailedLogAsync(long taskId, string backupFilePath, long backupFileSize, ErrorCode failedCause, List<string> failedPaths = null)
        {
            var logInfo = new BackupTaskLogInfo
            {
                TaskId = taskId,
                BackupFilePath = backupFilePath,
                BackupFileSize = backupFileSize,
                OperateTime = FileNameValidator.UnixTimeNow(),
                ExcuteStatus = BackupLogType.ExecuteBackupTaskFailed,
                FailedCause = failedCause,
                FailedFilePath_Collection = ConvertFailedPathsToDict(failedPaths)
            };
            await AddLogToDatabase(logInfo);
        }

        /// <summary>
        /// 添加恢复备份任务执行成功日志
        /// </summary>
        /// <param name="taskId">备份任务ID</param>
        /// <param name="documentId">备份档案ID</param>
        /// <param name="restoreType">恢复类型</param>
        /// <param name="restorePath">恢复路径</param>
        /// <param name="restoreCompleteness">恢复完整度</param>
        /// <param name="backupFilePath">备份文件路径</param>
        /// <param name="failedPaths">失败路径列表</param>
        public async Task AddRestoreBackupSuccessLogAsync(long taskId, long documentId, int restoreType, string restorePath, string restoreCompleteness, string backupFilePath, List<string> failedPaths = null)
        {
            var logInfo = new BackupTaskLogInfo
            {
                TaskId = taskId,
                DocumentId = documentId,
                RestoreType = restoreType,
                RestorePath = restorePath,
                BackupOrRestoreCompleteness = restoreCompleteness,
                BackupFilePath = backupFilePath,
                OperateTime = FileNameValidator.UnixTimeNow(),
                ExcuteStatus = BackupLogType.ExecuteRestoreTaskSuccess,
                FailedFilePath_Collection = ConvertFailedPathsToDict(failedPaths)
            };
            await AddLogToDatabase(logInfo);
        }

        /// <summary>
        /// 添加恢复备份任务执行失败日志
        /// </summary>
        /// <param name="taskId">备份任务ID</param>
        /// <param name="documentId">备份档案ID</param>
        /// <param name="restoreType">恢复类型</param>
        /// <param name="restorePath">恢复路径</param>
        /// <param name="backupFilePath">备份文件路径</param>
        /// <param name="failedCause">失败原因</param>
        /// <param name="failedPaths">失败路径列表</param>
        public async Task AddRestoreBackupFailedLogAsync(long taskId, long documentId, int restoreType, string restorePath, string backupFilePath, ErrorCode failedCause, List<string> failedPaths = null)
        {
            var logInfo = new BackupTaskLogInfo
            {
                TaskId = taskId,
                DocumentId = documentId,
                RestoreType = restoreType,
                RestorePath = restorePath,
                BackupFilePath = backupFilePath,
                FailedCause = failedCause,
                OperateTime = FileNameValidator.UnixTimeNow(),
                ExcuteStatus = BackupLogType.ExecuteRestoreTaskFailed,
                FailedFilePath_Collection = ConvertFailedPathsToDict(failedPaths)
            };
            await AddLogToDatabase(logInfo);
        }

        /// <summary>
        /// 添加删除备份档案成功日志
        /// </summary>
        public async Task AddDeleteDocumentSuccessLogAsync(long taskId, long documentId, string file_path, long file_size)
        {
            var logInfo = new BackupTaskLogInfo
            {
                TaskId = taskId,
                DocumentId = documentId,
                BackupFilePath = file_path,
                BackupFileSize = file_size,
                OperateTime = FileNameValidator.UnixTimeNow(),
                ExcuteStatus = BackupLogType.DeleteBackupSuccessDoccument
            };
            await AddLogToDatabase(logInfo);
        }

        /// <summary>
        /// 添加删除备份档案失败日志
        /// </summary>
        public async Task AddDeleteDocumentFailedLogAsync(long taskId, long documentId, ErrorCode failedCause)
        {
            var logInfo = new BackupTaskLogInfo
            {
                TaskId = taskId,
                DocumentId = documentId,
                FailedCause = failedCause,
                OperateTime = FileNameValidator.UnixTimeNow(),
                ExcuteStatus = BackupLogType.DeleteBackupFailDoccument
            };
            await AddLogToDatabase(logInfo);
        }

        /// <summary>
        /// 添加用户导入日志
        /// </summary>
        public async Task AddUserImportLogAsync(string backupFilePath, long backupFileSize, int restoreType, string restorePath, ErrorCode failedCause = ErrorCode.None)
        {
            // failedCause defaults to ErrorCode.None, so successful and failed imports are both
            // recorded under the single UserImport kind. No TaskId or DocumentId is set.
            var logInfo = new BackupTaskLogInfo
            {
                BackupFilePath = backupFilePath,
                BackupFileSize = backupFileSize,
                RestoreType = restoreType,
                RestorePath = restorePath,
                FailedCause = failedCause,
                OperateTime = FileNameValidator.UnixTimeNow(),
                ExcuteStatus = BackupLogType.UserImport
            };
            await AddLogToDatabase(logInfo);
        }

        #endregion
        
        #region 公共方法 - 日志添加（同步调用）

        /// <summary>
        /// 添加创建备份任务日志
        /// </summary>
        /// <param name="taskId">备份任务ID</param>
        /// <param name="backupFilePath">备份文件路径</param>
        /// <param name="backupFileSize">备份文件大小</param>
        public void AddCreateBackupLog(long taskId, string backupFilePath, long backupFileSize)
        {
            // Blocks until the write and conversion finish. Task.Wait wraps any failure in an
            // AggregateException around the InvalidOperationException.
            AddCreateBackupLogAsync(taskId, backupFilePath, backupFileSize).Wait();
        }

        /// <summary>
        /// 添加备份任务执行成功日志
        /// </summary>
        /// <param name="taskId">备份任务ID</param>
        /// <param name="documentId">备份档案ID</param>
        /// <param name="backupFilePath">备份文件路径</param>
        /// <param name="backupFileSize">备份文件大小</param>
        /// <param name="backupCompleteness">备份完整度</param>
        /// <param name="failedPaths">失败路径列表</param>
        public void AddBackupSuccessLog(long taskId, long documentId, string backupFilePath, long backupFileSize, string backupCompleteness, List<string> failedPaths = null)
        {
            AddBackupSuccessLogAsync(taskId, documentId, backupFilePath, backupFileSize, backupCompleteness, failedPaths).Wait();
        }

        /// <summary>
        /// 添加备份任务执行失败日志
        /// </summary>
        /// <param name="taskId">备份任务ID</param>
        /// <param name="backupFilePath">备份文件路径</param>
        /// <param name="backupFileSize">备份文件大小</param>
        /// <param name="failedCause">失败原因</param>
        /// <param name="failedPaths">失败路径列表</param>
        public void AddBackupFailedLog(long taskId, string backupFilePath, long backupFileSize, ErrorCode failedCause, List<string> failedPaths = null)
        {
            AddBackupFailedLogAsync(taskId, backupFilePath, backupFileSize, failedCause, failedPaths).Wait();
        }

        /// <summary>
        /// 添加恢复备份任务执行成功日志
        /// </summary>
        /// <param name="taskId">备份任务ID</param>
        /// <param name="documentId">备份档案ID</param>
        /// <param name="restoreType">恢复类型</param>
        /// <param name="restorePath">恢复路径</param>
        /// <param name="restoreCompleteness">恢复完整度</param>
        /// <param name="backupFilePath">备份文件路径</param>
        /// <param name="failedPaths">失败路径列表</param>
        public void AddRestoreBackupSuccessLog(long taskId, long documentId, int restoreType, string restorePath, string restoreCompleteness, string backupFilePath, List<string> failedPaths = null)
        {
            AddRestoreBackupSuccessLogAsync(taskId, documentId, restoreType, restorePath, restoreCompleteness, backupFilePath, failedPaths).Wait();
        }

        /// <summary>
        /// 添加恢复备份任务执行失败日志
        /// </summary>
        /// <param name="taskId">备份任务ID</param>
        /// <param name="documentId">备份档案ID</param>
        /// <param name="restoreType">恢复类型</param>
        /// <param name="restorePath">恢复路径</param>
        /// <param name="backupFilePath">备份文件路径</param>
        /// <param name="failedCause">失败原因</param>
        /// <param name="failedPaths">失败路径列表</param>
        public void AddRestoreBackupFailedLog(long taskId, long documentId, int restoreType, string restorePath, string backupFilePath, ErrorCode failedCause, List<string> failedPaths = null)
        {
            AddRestoreBackupFailedLogAsync(taskId, documentId, restoreType, restorePath, backupFilePath, failedCause, failedPaths).Wait();
        }

        /// <summary>
        /// 添加删除备份档案成功日志
        /// </summary>
        public void AddDeleteDocumentSuccessLog(long taskId, long documentId, string file_path, long file_size)
        {
            AddDeleteDocumentSuccessLogAsync(taskId, documentId, file_path, file_size).Wait();
        }

        /// <summary>
        /// 添加删除备份档案失败日志
        /// </summary>
        public void AddDeleteDocumentFailedLog(long taskId, long documentId, ErrorCode failedCause)
        {
            AddDeleteDocumentFailedLogAsync(taskId, documentId, failedCause).Wait();
        }

        /// <summary>
        /// 添加用户导入日志
        /// </summary>
        public void AddUserImportLog(string backupFilePath, long backupFileSize, int restoreType, string restorePath, ErrorCode failedCause = ErrorCode.None)
        {
            AddUserImportLogAsync(backupFilePath, backupFileSize, restoreType, restorePath, failedCause).Wait();
        }
 
        #endregion
 

        #region 公共方法 - 日志删除

        /// <summary>
        /// 根据备份任务ID删除相关日志
        /// taskId：备份任务ID
        /// </summary>
        public int DeleteLogsByTaskId(long taskId)
        {
            // GetAwaiter().GetResult() rethrows the InvalidOperationException unwrapped, unlike
            // the Wait() used by the synchronous add methods.
            return DeleteLogsByTaskIdAsync(taskId).GetAwaiter().GetResult();
        }

        /// <summary>
        /// 根据备份档案ID删除相关日志
        /// documentId：备份档案ID
        /// </summary>
        public int DeleteLogsByDocumentId(long documentId)
        {
            return DeleteLogsByDocumentIdAsync(documentId).GetAwaiter().GetResult();
        }

        /// <summary>
        /// 根据日志ID批量删除日志
        /// logIds：日志ID列表
        /// </summary>
        public int DeleteLogsByIds(List<long> logIds)
        {
            return DeleteLogsByIdsAsync(logIds).GetAwaiter().GetResult();
        }

        /// <summary>
        /// 根据日志状态删除日志
        /// status：备份任务状态
        /// </summary>
        public int DeleteLogsByStatus(BackupLogType status)
        {
            return DeleteLogsByStatusAsync(status).GetAwaiter().GetResult();
        }

        #endregion

        #region 公共方法 - 日志查询

        /// <summary>
        /// 根据备份任务ID获取相关日志
        /// </summary>
        public List<BackupLogModel> GetLogsByTaskId(long taskId)
        {
            EnsureInitialized();
            // Queries read only the in-memory list. They see database changes made outside this
            // manager only after RefreshAsync.
            lock (_lockObject)
            {
                return _logCollection
                    .Where(log => log.TaskId == taskId)
                    .OrderByDescending(log => log.OperateTime)
                    .ToList();
            }
        }

        /// <summary>
        /// 根据日志状态获取日志
        /// </summary>
        public List<BackupLogModel> GetLogsByStatus(BackupLogType status)
        {
            EnsureInitialized();
            return _logCollection
                .Where(log => log.ExcuteStatus == status)
                .OrderByDescending(log => log.OperateTime)
                .ToList();
        }

        /// <summary>
        /// 根据时间范围获取日志
        /// </summary>
        public List<BackupLogModel> GetLogsByTimeRange(DateTime startTime, DateTime endTime)
        {
            EnsureInitialized();
            
            // Both bounds are inclusive and truncated to whole seconds. Example: an endTime of
            // 12:00:00.900 becomes 12:00:00, so an entry stamped 12:00:00 is still included.
            // DateTimeKind.Unspecified is treated as local time.
            long startTimestamp = ConvertToUnixTimestamp(startTime);
            long endTimestamp = ConvertToUnixTimestamp(endTime);
            
            return _logCollection
                .Where(log => log.OperateTime >= startTimestamp && log.OperateTime <= endTimestamp)
                .OrderByDescending(log => log.OperateTime)
                .ToList();
        }
        #endregion

        #region 公共方法 - 批量操作

        /// <summary>
        /// 刷新日志（重新从数据库加载）
        /// </summary>
        public async Task RefreshAsync()
        {         
            // The database is read before the lock is taken, so the collection is cleared only
            // once the new list is ready. A failed read leaves the current contents as they are.
            // This method does not set _isInitialized, so the next LogCollection access still
            // loads again.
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
        /// 清理指定时间之前的日志
        /// </summary>
        /// <param name="cutoffTime">截止时间</param>
        /// <returns>删除的日志数量</returns>
        public async Task<int> CleanupLogsBeforeAsync(DateTime cutoffTime)
        {
            // Candidates come from the in-memory list, which is loaded first if needed. Database
            // rows that are not in the list are never deleted here.
            await InitializeAsync();
            long cutoffTimestamp = ConvertToUnixTimestamp(cutoffTime);
            var logsToRemove = _logCollection.Where(l => l.OperateTime < cutoffTimestamp).ToList();
            
            int deletedCount = 0;
            foreach (var log in logsToRemove)
            {
                try
                {
                    // Each entry is removed from memory only after its database delete succeeds. A
                    // failing delete is skipped, is not counted and does not stop the loop.
                    await _dataAccessHelper.DeleteTaskLogAsync(log.Id);
                    lock (_lockObject)
                    {
                        _logCollection.Remove(log);
                    }
                    deletedCount++;
                }
                catch { }
            }
            
            return deletedCount;
        }

        /// <summary>
        /// 格式化日志时间
        /// </summary>
        /// <param name="unixTimestamp">Unix时间戳（秒）</param>
        /// <returns>格式化的时间字符串</returns>
        public string FormatLogTime(long unixTimestamp)
        {
            var logTime = ConvertFromUnixTimestamp(unixTimestamp);
            // Because the timestamp is converted to local time first, the same stored entry shows
            // different text on machines in different time zones.
            return logTime.ToString("yyyy-MM-dd HH:mm:ss");
        }

        /// <summary>
        /// 获取日志的DateTime对象（从Unix时间戳转换）
        /// </summary>
        /// <param name="unixTimestamp">Unix时间戳（秒）</param>
        /// <returns>日志的DateTime对象</returns>
        public DateTime GetLogDateTime(long unixTimestamp)
        {
            return ConvertFromUnixTimestamp(unixTimestamp);
        }

        #endregion

        #region 公共方法 - 异步批量删除操作

        /// <summary>
        /// 根据备份任务ID异步删除相关日志
        /// </summary>
        /// <param name="taskId">备份任务ID</param>
        /// <returns>删除的日志数量</returns>
        public async Task<int> DeleteLogsByTaskIdAsync(long taskId)
        {
            try
            {
                // 1. 从数据库删除对应备份任务的日志
                var deletedCount = await _dataAccessHelper.DeleteTaskLogsByTaskIdAsync(taskId);
                // 2. 从缓存集合中删除对应备份任务的日志
                lock (_lockObject)
                {
                    var logsToRemove = _logCollection.Where(log => log.TaskId == taskId).ToList();
                    foreach (var log in logsToRemove)
                    {
                        _logCollection.Remove(log);
                    }
                }
                // The count comes from the database and can differ from the number of entries
                // removed from the in-memory list.
                return deletedCount;
            }
            catch (Exception ex)
            {
                // If the database delete throws, the in-memory list is left unchanged, because it
                // is only touched after the delete.
                throw new InvalidOperationException($"删除任务日志失败，任务ID：{taskId}，错误：{ex.Message}", ex);
            }
        }

        /// <summary>
        /// 根据备份档案ID异步删除相关日志
        /// </summary>
        /// <param name="documentId">备份档案ID</param>
        /// <returns>删除的日志数量</returns>
        public async Task<int> DeleteLogsByDocumentIdAsync(long documentId)
        {
            try
            {
                var deletedCount = await _dataAccessHelper.DeleteTaskLogsByDocumentIdAsync(documentId);
                lock (_lockObject)
                {
                    var logsToRemove = _logCollection.Where(log => log.DocumentId == documentId).ToList();
                    foreach (var log in logsToRemove)
                    {
                        _logCollection.Remove(log);
                    }
                }
                return deletedCount;
            }
            catch (Exception ex)
            {
                throw new InvalidOperationException($"删除档案日志失败，档案ID：{documentId}，错误：{ex.Message}", ex);
            }
        }

        /// <summary>
        /// 根据日志ID批量异步删除日志
        /// </summary>
        /// <param name="logIds">日志ID列表</param>
        /// <returns>删除的日志数量</returns>
        public async Task<int> DeleteLogsByIdsAsync(List<long> logIds)
        {
            if (logIds == null || logIds.Count == 0)
                return 0;

            int deletedCount = 0;
            foreach (var logId in logIds)
            {
                try
                {
                    await _dataAccessHelper.DeleteTaskLogAsync(logId);
                    lock (_lockObject)
                    {
                        // An id with no in-memory entry is still deleted from the database. Memory
                        // removal is only skipped.
                        var logToRemove = _logCollection.FirstOrDefault(log => log.Id == logId);
                        if (logToRemove != null)
                        {
                            _logCollection.Remove(logToRemove);
                        }
                    }
                    // The count is the number of database calls that returned normally, not the
                    // number of rows removed. A duplicate or unknown id still counts if the call
                    // does not throw.
                    deletedCount++;
                }
                catch { }
            }
            return deletedCount;
        }

        /// <summary>
        /// 根据日志状态异步删除相关日志
        /// </summary>
        /// <param name="status">备份状态</param>
        /// <returns>删除的日志数量</returns>
        public async Task<int> DeleteLogsByStatusAsync(BackupLogType status)
        {
            try
            {
                // The ids come from the in-memory list only, so rows of this kind that are not in
                // the list stay in the database. The list is loaded first if needed.
                await InitializeAsync();
                var logsToDelete = _logCollection.Where(log => log.ExcuteStatus == status).ToList();
                var idsToDelete = logsToDelete.Select(log => log.Id).ToList();
                if (idsToDelete.Count == 0)
                    return 0;
                return await DeleteLogsByIdsAsync(idsToDelete);
            }
            catch (Exception ex)
            {
                throw new InvalidOperationException($"按状态删除日志失败，状态：{status}，错误：{ex.Message}", ex);
            }
        }
        #endregion
      
        #region 私有方法 - 数据转换
        
        /// <summary>
        /// 转换失败路径列表为字典格式
        /// </summary>
        private Dictionary<int, string> ConvertFailedPathsToDict(List<string> failedPaths)
        {
            // Null and empty input both return a new empty dictionary, never null.
            if (failedPaths == null || failedPaths.Count == 0)
                return new Dictionary<int, string>();

            var dict = new Dictionary<int, string>();
            for (int i = 0; i < failedPaths.Count; i++)
            {
                // Keys are list positions. Example: ["a", "b"] gives {0: "a", 1: "b"}. Duplicate
                // paths are kept under separate keys.
                dict[i] = failedPaths[i];
            }
            return dict;
        }

        /// <summary>
        /// 将数据库中的日志信息转换为显示用的日志模型
        /// </summary>
        /// <param name="logInfo">日志信息</param>
        private async Task<BackupLogModel> ConvertToBackupLogModel(BackupTaskLogInfo logInfo)
        {          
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

            // 从备份任务表中获取任务的基本信息用于显示
            if (logInfo.TaskId > 0)
            {
                try
                {
                    // A failing task lookup leaves TaskInfo unset instead of failing the
                    // conversion, so the entry still loads after its task is gone.
                    BackupTask taskfromdb = await _dataAccessHelper.GetBackupTaskAsync(logInfo.TaskId);
                    model.TaskInfo = taskfromdb;
                }
                catch { }
            }
            // 获取对应的档案信息
            if (logInfo.DocumentId > 0)
            {
                try
                {
                    // A failing document lookup leaves DocumentInfo unset, so the entry still
                    // loads after its document is gone.
                    SuccessDocument documentfromdb = await _dataAccessHelper.GetSpecifiedSuccessDocumentsByDocumentIdAsync(logInfo.DocumentId);
                    model.DocumentInfo = documentfromdb;
                }
                catch { }
            }
            // 备份文件名处理
            if (!string.IsNullOrEmpty(logInfo.BackupFilePath))
            {
                // Example: C:\Backups\a.bak gives a.bak. A path ending in a separator gives an
                // empty name. A null or empty path leaves BackupFileName unset.
                model.BackupFileName = System.IO.Path.GetFileName(logInfo.BackupFilePath);
            }
            
            return model;
        }

        /// <summary>
        /// 将本地时间转换为Unix时间戳（秒）
        /// </summary>
        /// <param name="dateTime">本地时间</param>
        /// <returns>Unix时间戳（秒）</returns>
        private long ConvertToUnixTimestamp(DateTime dateTime)
        {
            // 将本地时间转换为世界标准时间，然后转换为Unix时间戳
            DateTime unixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            // The cast truncates toward zero. Example: 1970-01-01 00:00:01.999 UTC gives 1. Times
            // before 1970 give negative values truncated toward zero.
            return (long)(dateTime.ToUniversalTime() - unixEpoch).TotalSeconds;
        }

        /// <summary>
        /// 将Unix时间戳（秒）转换为本地时间
        /// </summary>
        /// <param name="unixTimestamp">Unix时间戳（秒）</param>
        /// <returns>本地时间</returns>
        private DateTime ConvertFromUnixTimestamp(long unixTimestamp)
        {
            // 将Unix时间戳转换为世界标准时间，然后转换为本地时间
            DateTime unixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            // Example: 86400 is 1970-01-02 00:00:00 UTC, which is returned as 08:00:00 that day on
            // a UTC+8 machine.
            return unixEpoch.AddSeconds(unixTimestamp).ToLocalTime();
        }

        #endregion      

        #region IDisposable 实现

        /// <summary>
        /// 检查对象是否已释放，如果已释放则抛出异常
        /// </summary>
        private void ThrowIfDisposed()
        {
            if (_disposed)
            {
                throw new ObjectDisposedException(nameof(BackupLogManager));
            }
        }

        /// <summary>
        /// 释放资源
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// 释放资源的具体实现
        /// </summary>
        /// <param name="disposing">是否正在释放资源</param>
        private void Dispose(bool disposing)
        {
            if (!_disposed && disposing)
            {
                // Disposal only sets the flag. The collection and the data-access helper are left
                // as they are, and Instance keeps returning this same object.
                _disposed = true;
            }
        }

        /// <summary>
        /// 检查对象是否已释放
        /// </summary>
        public bool IsDisposed => _disposed;

        #endregion
    }
}
