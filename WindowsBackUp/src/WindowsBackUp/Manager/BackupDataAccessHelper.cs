using System;
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;
using WindowsBackUp.Models.BackupDataBase;
using WindowsBackUp.Models.Enums;

namespace WindowsBackUp.Manager
{
    /// <summary>
    /// 备份数据访问助手类
    /// 使用WAL模式数据库管理器确保并发访问安全
    /// </summary>
    public sealed partial class BackupDataAccessHelper : IDisposable
    {
        /// <summary>
        /// Every query and command in this class goes through this one shared manager.
        /// </summary>
        private readonly SqliteWalDatabaseManager _dbManager;
        private bool _disposed;

        /// <summary>
        /// 私有构造函数 - 实现单例模式
        /// </summary>
        private BackupDataAccessHelper()
        {
            // The helper takes the shared SqliteWalDatabaseManager instance rather than
            // constructing its own.
            _dbManager = SqliteWalDatabaseManager.Instance;
        }

        /// <summary>
        /// 单例实例 - 使用Lazy实现延迟初始化和线程安全
        /// </summary>
        private static readonly Lazy<BackupDataAccessHelper> _instance = new Lazy<BackupDataAccessHelper>(() => 
        {
            // A Lazy<T> built this way uses the thread-safe ExecutionAndPublication mode. The
            // constructor therefore runs once, even when several threads touch Instance first.
            var instance = new BackupDataAccessHelper();
            
            return instance;
        });

        /// <summary>
        /// 获取单例实例
        /// </summary>
        public static BackupDataAccessHelper Instance => _instance.Value;

        /// <summary>
        /// 检查是否已释放
        /// </summary>
        private void ThrowIfDisposed()
        {
            // Once _disposed is true, a call that reaches this check throws
            // ObjectDisposedException instead of using the manager.
            if (_disposed)
            {
                throw new ObjectDisposedException("BackupDataAccessHelper");
            }
        }

        #region 备份任务相关操作

        /// <summary>
        /// 创建备份任务
        /// </summary>
        /// <param name="task">备份任务实体</param>
        /// <returns>任务ID</returns>
        public async Task<long> CreateBackupTaskAsync(BackupTask task)
        {
            // IsDeleted is always written as 0, whatever the entity holds, so a new task starts
            // undeleted. TaskType is stored as its enum integer and read back by MapToBackupTask
            // with the same cast.
            var sql = @"INSERT INTO BackupTaskTable (TaskName, TaskType, TaskStatus, FileSavePath, LastSuccessTime, CreateTime, BackupDiskPartData, IsDeleted) 
                       VALUES (@taskName, @taskType, @taskStatus, @fileSavePath, @lastSuccessTime, @createTime, @backupDiskPartData, @isDeleted)";

            var parameters = new[]
            {
                new System.Data.SQLite.SQLiteParameter("@taskName", task.TaskName),
                new System.Data.SQLite.SQLiteParameter("@taskType", (int)task.TaskType),
                new System.Data.SQLite.SQLiteParameter("@taskStatus", task.TaskStatus),
                new System.Data.SQLite.SQLiteParameter("@fileSavePath", task.FileSavePath),
                new System.Data.SQLite.SQLiteParameter("@lastSuccessTime", task.LastSuccessTime),
                new System.Data.SQLite.SQLiteParameter("@createTime", task.CreateTime),
                new System.Data.SQLite.SQLiteParameter("@backupDiskPartData", task.BackupDiskPartData),
                // Boxed, because a bare 0 picks the (name, DbType) constructor and stores NULL.
                new System.Data.SQLite.SQLiteParameter("@isDeleted", (object)0)
            };

            // The INSERT yields no value of its own, so the new row id is selected after it.
            var result = await _dbManager.ExecuteScalarAsync(sql + "; SELECT last_insert_rowid();", parameters);
            return Convert.ToInt64(result);
        }

        /// <summary>
        /// 根据ID获取备份任务
        /// </summary>
        /// <param name="taskId">任务ID</param>
        /// <returns>备份任务实体</returns>
        public async Task<BackupTask> GetBackupTaskAsync(long taskId)
        {
            var sql = "SELECT * FROM BackupTaskTable WHERE TaskId = @taskId";
            var parameters = new[] { new System.Data.SQLite.SQLiteParameter("@taskId", taskId) };

            var dataSet = await _dbManager.ExecuteDataSetAsync(sql, parameters);
            // There is no IsDeleted filter, so a task is returned whatever its IsDeleted value.
            // Null is returned only when no row has this id.
            if (dataSet.Tables.Count > 0 && dataSet.Tables[0].Rows.Count > 0)
            {
                var row = dataSet.Tables[0].Rows[0];
                return MapToBackupTask(row);
            }
            
            return null;
        }

        /// <summary>
        /// 获取所有备份任务数量
        /// </summary>
        /// <returns>备份任务数量</returns>
        public async Task<int> GetAllBackupTasksCountAsync()
        {
            // Only IsDeleted = 2 is excluded, so tasks soft-deleted by SoftDeleteBackupTaskAsync
            // (IsDeleted = 1) are still counted.
            var sql = "SELECT COUNT(*) FROM BackupTaskTable where IsDeleted != 2";
            var result = await _dbManager.ExecuteScalarAsync(sql);
            return Convert.ToInt32(result);
        }

        /// <summary>
        /// 获取所有备份任务
        /// </summary>
        /// <returns>备份任务列表</returns>
        public async Task<List<BackupTask>> GetAllBackupTasksAsync()
        {
            // Uses the same IsDeleted != 2 filter as the count above, so the list length matches
            // GetAllBackupTasksCountAsync and soft-deleted tasks are still included. Newest
            // CreateTime comes first.
            var sql = "SELECT * FROM BackupTaskTable where IsDeleted != 2 ORDER BY CreateTime DESC";
            var dataSet = await _dbManager.ExecuteDataSetAsync(sql);
            var tasks = new List<BackupTask>();

            if (dataSet.Tables.Count > 0)
            {
                foreach (DataRow row in dataSet.Tables[0].Rows)
                {
                    tasks.Add(MapToBackupTask(row));
                }
            }

            return tasks;
        }
        
        /// <summary>
        /// 获取所有备份任务
        /// </summary>
        /// <returns>备份任务列表</returns>
        public async Task<List<BackupTask>> GetAllBackupTasksContainDeleteAsync()
        {
            // There is no IsDeleted filter: rows with 0, 1 and 2 are all returned, newest
            // CreateTime first.
            var sql = "SELECT * FROM BackupTaskTable ORDER BY CreateTime DESC";
            var dataSet = await _dbManager.ExecuteDataSetAsync(sql);
            var tasks = new List<BackupTask>();

            if (dataSet.Tables.Count > 0)
            {
                foreach (DataRow row in dataSet.Tables[0].Rows)
                {
                    tasks.Add(MapToBackupTask(row));
                }
            }

            return tasks;
        }

        /// <summary>
        /// 根据任务类型获取备份任务
        /// </summary>
        /// <param name="taskType">任务类型</param>
        /// <returns>备份任务列表</returns>
        public async Task<List<BackupTask>> GetBackupTasksByTypeAsync(BackupType taskType)
        {
            // This query has no IsDeleted filter either, so deleted tasks of the given type are
            // returned too.
            var sql = "SELECT * FROM BackupTaskTable WHERE TaskType = @taskType ORDER BY CreateTime DESC";
            var parameters = new[] { new System.Data.SQLite.SQLiteParameter("@taskType", (int)taskType) };

            var dataSet = await _dbManager.ExecuteDataSetAsync(sql, parameters);
            var tasks = new List<BackupTask>();

            if (dataSet.Tables.Count > 0)
            {
                foreach (DataRow row in dataSet.Tables[0].Rows)
                {
                    tasks.Add(MapToBackupTask(row));
                }
            }

            return tasks;
        }

        /// <summary>
        /// 获取数据库中最大的任务ID
        /// </summary>
        /// <returns>最大任务ID</returns>
        public async Task<long> GetMaxBackupTaskIdAsync()
        {
            // MAX covers every row, soft-deleted ones included. For TaskIds 1, 2 and 5 the result
            // is 5 even if task 5 has IsDeleted = 1. A hard delete of task 5 drops the result to
            // 2.
            var sql = "SELECT MAX(TaskId) FROM BackupTaskTable";
            var result = await _dbManager.ExecuteScalarAsync(sql);

            // MAX over an empty table yields SQL NULL, which arrives as DBNull.Value. Both it and
            // null map to 0, so 0 means the table has no rows.
            if (result == null || result == DBNull.Value)
            {
                return 0; // 如果没有任务，返回0
            }

            return Convert.ToInt64(result);
        }

        /// <summary>
        /// 更新备份任务
        /// </summary>
        /// <param name="task">备份任务实体</param>
        /// <returns>是否更新成功</returns>
        public async Task<bool> UpdateBackupTaskAsync(BackupTask task)
        {
            // CreateTime and IsDeleted are not in the SET list, so this update can neither change
            // the creation time nor undo a soft delete. Returns false when no row has task.TaskId.
            var sql = @"UPDATE BackupTaskTable 
                       SET TaskName = @taskName, TaskType = @taskType, TaskStatus = @taskStatus, 
                           FileSavePath = @fileSavePath, LastSuccessTime = @lastSuccessTime, 
                           BackupDiskPartData = @backupDiskPartData
                       WHERE TaskId = @taskId";

            var parameters = new[]
            {
                new System.Data.SQLite.SQLiteParameter("@taskName", task.TaskName),
                new System.Data.SQLite.SQLiteParameter("@taskType", (int)task.TaskType),
                new System.Data.SQLite.SQLiteParameter("@taskStatus", task.TaskStatus),
                new System.Data.SQLite.SQLiteParameter("@fileSavePath", task.FileSavePath),
                new System.Data.SQLite.SQLiteParameter("@lastSuccessTime", task.LastSuccessTime),
                new System.Data.SQLite.SQLiteParameter("@backupDiskPartData", task.BackupDiskPartData),
                new System.Data.SQLite.SQLiteParameter("@taskId", task.TaskId)
            };

            int affectedRows = await _dbManager.ExecuteNonQueryAsync(sql, parameters);
            return affectedRows > 0;
        }

        /// <summary>
        /// 更新任务磁盘数据
        /// </summary>
        /// <param name="backupDiskPartData"></param>
        /// <param name="taskid"></param>
        /// <returns></returns>
        public async Task<bool> UpdateTaskDiskPartDataAsync(string backupDiskPartData, long taskid)
        {
            // Only BackupDiskPartData changes, so the other task fields and IsDeleted stay as
            // stored. Returns false when no task has this id.
            var sql = @"UPDATE BackupTaskTable 
                       SET BackupDiskPartData = @backupDiskPartData
                       WHERE TaskId = @taskId";

            var parameters = new[]
            {
                new System.Data.SQLite.SQLiteParameter("@backupDiskPartData", backupDiskPartData),
                new System.Data.SQLite.SQLiteParameter("@taskId", taskid)
            };

            int affectedRows = await _dbManager.ExecuteNonQueryAsync(sql, parameters);
            return affectedRows > 0;
        }

        /// <summary>
        /// 软删除备份任务（设置IsDeleted=1，保留TaskId）
        /// </summary>
        /// <param name="taskId">任务ID</param>
        /// <returns>是否删除成功</returns>
        public async Task<bool> SoftDeleteBackupTaskAsync(long taskId)
        {
            // Only IsDeleted changes, to 1; the row and every child record stay in place. Returns
            // false when no task has this id. Readers that filter on IsDeleted != 2 still get this
            // task back.
            var sql = "UPDATE BackupTaskTable SET IsDeleted = 1 WHERE TaskId = @taskId";
            var parameters = new[] { new System.Data.SQLite.SQLiteParameter("@taskId", taskId) };

            int affectedRows = await _dbManager.ExecuteNonQueryAsync(sql, parameters);
            return affectedRows > 0;
        }

        /// <summary>
        /// 硬删除备份任务
        /// </summary>
        /// <param name="taskId">任务ID</param>
        /// <returns>是否删除成功</returns>
        public async Task<bool> HardDeleteBackupTaskAsync(long taskId)
        {
            // 开启事务
            var connection = await _dbManager.GetConnectionAsync();
            // The transaction belongs to the connection returned by GetConnectionAsync. The child
            // deletes receive both the connection and the transaction so they run inside it.
            var transaction = connection.BeginTransaction();

            // Child rows are deleted before the parent row. Everything runs inside one try, so any
            // exception rolls the transaction back and is rethrown to the caller.
            try
            {
                // 先删除相关的子表记录
                await DeleteRelatedRecordsAsync(taskId, connection, transaction);

                // 删除备份任务主表记录
                var sql = "DELETE FROM BackupTaskTable WHERE TaskId = @taskId";
                var parameters = new[] { new System.Data.SQLite.SQLiteParameter("@taskId", taskId) };

                using (var command = new System.Data.SQLite.SQLiteCommand(sql, connection))
                {
                    command.Parameters.AddRange(parameters);
                    int affectedRows = await command.ExecuteNonQueryAsync();

                    // Commit is reached only after every delete has finished without throwing. The
                    // result reflects the parent row alone: it is true when a task with this id
                    // existed, even if it had no child records.
                    transaction.Commit();
                    return affectedRows > 0;
                }
            }
            catch
            {
                // Rollback runs before the rethrow, so a failure in any delete leaves the
                // transaction's changes undone. A bare throw keeps the original stack trace.
                transaction.Rollback();
                throw;
            }
        }

        /// <summary>
        /// 删除与任务关联的所有子表记录
        /// </summary>
        /// <param name="taskId">任务ID</param>
        /// <param name="connection">数据库连接</param>
        /// <param name="transaction">数据库事务</param>
        private async Task DeleteRelatedRecordsAsync(long taskId, System.Data.SQLite.SQLiteConnection connection, System.Data.SQLite.SQLiteTransaction transaction)
        {
            // 删除系统任务信息表中与该任务相关的记录
            var deleteSystemTaskInfoSql = "DELETE FROM BackupSystemTaskInfoTable WHERE TaskId = @taskId";
            // Each child delete is bound to the caller's transaction so that it commits or rolls
            // back with that transaction. A table holding no rows for the task deletes nothing and
            // raises no error. The order is system, file and disk task info, then success
            // documents, then logs.
            using (var command = new System.Data.SQLite.SQLiteCommand(deleteSystemTaskInfoSql, connection))
            {
                command.Transaction = transaction;
                command.Parameters.Add(new System.Data.SQLite.SQLiteParameter("@taskId", taskId));
                await command.ExecuteNonQueryAsync();
            }

            // 删除文件任务信息表中与该任务相关的记录
            var deleteFileTaskInfoSql = "DELETE FROM BackupFileTaskInfoTable WHERE TaskId = @taskId";
            using (var command = new System.Data.SQLite.SQLiteCommand(deleteFileTaskInfoSql, connection))
            {
                command.Transaction = transaction;
                command.Parameters.Add(new System.Data.SQLite.SQLiteParameter("@taskId", taskId));
                await command.ExecuteNonQueryAsync();
            }

            // 删除磁盘任务信息表中与该任务相关的记录
            var deleteDiskTaskInfoSql = "DELETE FROM BackupDiskTaskInfoTable WHERE TaskId = @taskId";
            using (var command = new System.Data.SQLite.SQLiteCommand(deleteDiskTaskInfoSql, connection))
            {
                command.Transaction = transaction;
                command.Parameters.Add(new System.Data.SQLite.SQLiteParameter("@taskId", taskId));
                await command.ExecuteNonQueryAsync();
            }

            // 删除备份成功文件关系表中与该任务相关的记录
            var deleteSuccessDocumentSql = "DELETE FROM BackupSuccessDocumentsTable WHERE TaskId = @taskId";
            using (var command = new System.Data.SQLite.SQLiteCommand(deleteSuccessDocumentSql, connection))
            {
                command.Transaction = transaction;
                command.Parameters.Add(new System.Data.SQLite.SQLiteParameter("@taskId", taskId));
                await command.ExecuteNonQueryAsync();
            }

            // 删除备份任务日志表中与该任务相关的记录
            var deleteTaskLogSql = "DELETE FROM BackupTaskLogTable WHERE TaskId = @taskId";
            using (var command = new System.Data.SQLite.SQLiteCommand(deleteTaskLogSql, connection))
            {
                command.Transaction = transaction;
                command.Parameters.Add(new System.Data.SQLite.SQLiteParameter("@taskId", taskId));
                await command.ExecuteNonQueryAsync();
            }
        }

        /// <summary>
        /// 将DataRow映射到BackupTask
        /// </summary>
        private BackupTask MapToBackupTask(DataRow row)
        {
            // Text columns use ToString, so a NULL column becomes an empty string rather than
            // null. Numeric columns go through Convert, which throws InvalidCastException on
            // DBNull, so they must hold a value. TaskType is cast without a range check: an
            // integer with no matching BackupType member comes through as that raw number.
            return new BackupTask
            {
                TaskId = Convert.ToInt64(row["TaskId"]),
                TaskName = row["TaskName"].ToString(),
                TaskType = (BackupType)Convert.ToInt32(row["TaskType"]),
                TaskStatus = Convert.ToInt32(row["TaskStatus"]),
                FileSavePath = row["FileSavePath"].ToString(),
                LastSuccessTime = Convert.ToInt64(row["LastSuccessTime"]),
                CreateTime = Convert.ToInt64(row["CreateTime"]),
                BackupDiskPartData = row["BackupDiskPartData"].ToString(),
                IsDeleted = Convert.ToInt32(row["IsDeleted"])
            };
        }

        #endregion

        #region 备份成功文件关系表相关操作

        /// <summary>
        /// 创建备份成功文件记录
        /// </summary>
        /// <param name="document">备份成功文件实体</param>
        /// <returns>记录ID</returns>
        public async Task<long> CreateSuccessDocumentAsync(SuccessDocument document)
        {
            // New records always start with IsDeleted = 0. BackupExtent is stored as the integer
            // value of its enum.
            var sql = @"INSERT INTO BackupSuccessDocumentsTable (TaskId, Name, BackupGuid, BackupExtent, SuccessTime, FilePath, IsDeleted) 
                       VALUES (@taskId, @name, @backupGuid, @backupExtent, @successTime, @filePath, @isDeleted)";

            var parameters = new[]
            {
                new System.Data.SQLite.SQLiteParameter("@taskId", document.TaskId),
                new System.Data.SQLite.SQLiteParameter("@name", document.Name),
                new System.Data.SQLite.SQLiteParameter("@backupGuid", document.BackupGuid),
                new System.Data.SQLite.SQLiteParameter("@backupExtent", (int)document.BackupExtent),
                new System.Data.SQLite.SQLiteParameter("@successTime", document.SuccessTime),
                new System.Data.SQLite.SQLiteParameter("@filePath", document.FilePath),
                // Boxed, because a bare 0 picks the (name, DbType) constructor and stores NULL.
                new System.Data.SQLite.SQLiteParameter("@isDeleted", (object)0)
            };

            // The INSERT yields no value of its own, so the new row id is selected after it.
            var result = await _dbManager.ExecuteScalarAsync(sql + "; SELECT last_insert_rowid();", parameters);
            return Convert.ToInt64(result);
        }

        /// <summary>
        /// 根据任务ID获取备份成功文件记录
        /// </summary>
        /// <param name="taskId">任务ID</param>
        /// <returns>备份成功文件记录列表</returns>
        public async Task<List<SuccessDocument>> GetSuccessDocumentsByTaskIdAsync(long taskId)
        {
            // Records with IsDeleted = 2 are left out. Results are ordered by SuccessTime, newest
            // first.
            var sql = @"SELECT * FROM BackupSuccessDocumentsTable WHERE TaskId = @taskId and IsDeleted != 2 ORDER BY SuccessTime DESC";
            var parameters = new[] { new System.Data.SQLite.SQLiteParameter("@taskId", taskId) };

            var dataSet = await _dbManager.ExecuteDataSetAsync(sql, parameters);
            var documents = new List<SuccessDocument>();

            if (dataSet.Tables.Count > 0)
            {
                foreach (DataRow row in dataSet.Tables[0].Rows)
                {
                    documents.Add(MapToSuccessDocument(row));
                }
            }

            return documents;
        }

        /// <summary>
        /// 获取指定的备份成功文件记录
        /// </summary>
        /// <param name="Id">Id</param>
        /// <returns>备份成功文件记录</returns>
        public async Task<SuccessDocument> GetSpecifiedSuccessDocumentsByDocumentIdAsync(long Id)
        {
            // Id identifies at most one record, so the first mapped row is returned. Null is
            // returned when the id is absent or its record has IsDeleted = 2.
            var sql = @"SELECT * FROM BackupSuccessDocumentsTable WHERE Id = @Id and IsDeleted != 2 ORDER BY SuccessTime DESC";
            var parameters = new[] { new System.Data.SQLite.SQLiteParameter("@Id", Id) };

            var dataSet = await _dbManager.ExecuteDataSetAsync(sql, parameters);
            if (dataSet.Tables.Count > 0)
            {
                foreach (DataRow row in dataSet.Tables[0].Rows)
                {
                    return MapToSuccessDocument(row);
                }
            }
            return null;
        }

        /// <summary>
        /// 更新备份成功文件记录
        /// </summary>
        /// <param name="document">备份成功文件实体</param>
        /// <returns>是否更新成功</returns>
        public async Task<bool> UpdateSuccessDocumentAsync(SuccessDocument document)
        {
            // Only BackupExtent, SuccessTime and FilePath change; TaskId, Name, BackupGuid and
            // IsDeleted keep their stored values. The row is matched by Archive_Id, which
            // MapToSuccessDocument fills from the Id column.
            var sql = @"UPDATE BackupSuccessDocumentsTable 
                       SET BackupExtent = @backupExtent, SuccessTime = @successTime, FilePath = @filePath
                       WHERE Id = @id";

            var parameters = new[]
            {
                new System.Data.SQLite.SQLiteParameter("@backupExtent", (int)document.BackupExtent),
                new System.Data.SQLite.SQLiteParameter("@successTime", document.SuccessTime),
                new System.Data.SQLite.SQLiteParameter("@filePath", document.FilePath),
                new System.Data.SQLite.SQLiteParameter("@id", document.Archive_Id)
            };

            int affectedRows = await _dbManager.ExecuteNonQueryAsync(sql, parameters);
            return affectedRows > 0;
        }

        /// <summary>
        /// 删除备份成功文件记录
        /// </summary>
        /// <param name="id">记录ID</param>
        /// <returns>是否删除成功</returns>
        public async Task<bool> DeleteSuccessDocumentAsync(long id)
        {
            // This removes the row outright, whatever its IsDeleted value. Returns false when no
            // record has this id.
            var sql = "DELETE FROM BackupSuccessDocumentsTable WHERE Id = @id";
            var parameters = new[] { new System.Data.SQLite.SQLiteParameter("@id", id) };

            int affectedRows = await _dbManager.ExecuteNonQueryAsync(sql, parameters);
            return affectedRows > 0;
        }

        /// <summary>
        /// 获取数据库中最大的备份成功文件ID
        /// </summary>
        /// <returns>最大备份成功文件ID</returns>
        public async Task<long> GetMaxSuccessDocumentIdAsync()
        {
            // Same MAX rule as GetMaxBackupTaskIdAsync: every row counts, and an empty table gives
            // 0.
            var sql = "SELECT MAX(Id) FROM BackupSuccessDocumentsTable";
            var result = await _dbManager.ExecuteScalarAsync(sql);

            if (result == null || result == DBNull.Value)
            {
                return 0; // 如果没有记录，返回0
            }

            return Convert.ToInt64(result);
        }

        /// <summary>
        /// 将DataRow映射到SuccessDocument
        /// </summary>
        private SuccessDocument MapToSuccessDocument(DataRow row)
        {
            // Archive_Id is read from the Id column, the same key that UpdateSuccessDocumentAsync
            // and DeleteSuccessDocumentAsync match on. Text columns that are NULL come back as
            // empty strings, and the numeric columns must not be NULL.
            return new SuccessDocument
            {
                Archive_Id = Convert.ToInt64(row["Id"]),
                TaskId = Convert.ToInt64(row["TaskId"]),
                Name = row["Name"].ToString(),
                BackupGuid = row["BackupGuid"]?.ToString(),
                BackupExtent = (Models.Enums.BackUpAttr)Convert.ToInt32(row["BackupExtent"]),
                SuccessTime = Convert.ToInt64(row["SuccessTime"]),
                FilePath = row["FilePath"].ToString(),
                IsDeleted = Convert.ToInt32(row["IsDeleted"])
            };
        }

        #endregion


        #region 备份系统任务信息表相关操作

        /// <summary>
        /// 创建或更新系统任务信息
        /// </summary>
        /// <param name="taskInfo">系统任务信息实体</param>
        /// <returns>记录ID</returns>
        public async Task<long> CreateOrUpdateSystemTaskInfoAsync(BackupSystemTaskInfo taskInfo)
        {
            // INSERT OR REPLACE replaces only when the new row breaks a UNIQUE or PRIMARY KEY
            // constraint. SQLite then deletes the conflicting row and inserts a fresh one, so a
            // column left out of this list, such as Id, is not carried over from the old row. With
            // no conflict this is a plain insert.
            var sql = @"INSERT OR REPLACE INTO BackupSystemTaskInfoTable 
                       (TaskId, TotalItemSize, TotalSelectCount, TargetDirPath, WindowsVersion, 
                        IsOnlyCheckSystem, BackupMsgSendInfo) 
                       VALUES (@taskId, @totalItemSize, @totalSelectCount, @targetDirPath, @windowsVersion, 
                               @isOnlyCheckSystem, @backupMsgSendInfo)";

            var parameters = new[]
            {
                new System.Data.SQLite.SQLiteParameter("@taskId", taskInfo.TaskId),
                new System.Data.SQLite.SQLiteParameter("@totalItemSize", taskInfo.TotalItemSize),
                new System.Data.SQLite.SQLiteParameter("@totalSelectCount", taskInfo.TotalSelectCount),
                new System.Data.SQLite.SQLiteParameter("@targetDirPath", taskInfo.TargetDirPath),
                new System.Data.SQLite.SQLiteParameter("@windowsVersion", taskInfo.WindowsVersion),
                new System.Data.SQLite.SQLiteParameter("@isOnlyCheckSystem", taskInfo.IsOnlyCheckSystem),
                new System.Data.SQLite.SQLiteParameter("@backupMsgSendInfo", taskInfo.BackupMsgSendInfo)
            };

            // The INSERT yields no value of its own, so the new row id is selected after it.
            var result = await _dbManager.ExecuteScalarAsync(sql + "; SELECT last_insert_rowid();", parameters);
            return Convert.ToInt64(result);
        }

        /// <summary>
        /// 根据任务ID获取系统任务信息
        /// </summary>
        /// <param name="taskId">任务ID</param>
        /// <returns>系统任务信息实体</returns>
        public async Task<BackupSystemTaskInfo> GetSystemTaskInfoAsync(long taskId)
        {
            var sql = "SELECT * FROM BackupSystemTaskInfoTable WHERE TaskId = @taskId";
            var parameters = new[] { new System.Data.SQLite.SQLiteParameter("@taskId", taskId) };

            var dataSet = await _dbManager.ExecuteDataSetAsync(sql, parameters);
            // Only the first row with this TaskId is mapped. Null is returned when there is none.
            if (dataSet.Tables.Count > 0 && dataSet.Tables[0].Rows.Count > 0)
            {
                var row = dataSet.Tables[0].Rows[0];
                return MapToSystemTaskInfo(row);
            }
            
            return null;
        }

        /// <summary>
        /// 获取数据库中最大的系统任务ID
        /// </summary>
        /// <returns>最大系统任务ID</returns>
        public async Task<long> GetMaxSystemTaskIdAsync()
        {
            // This reads the highest row Id of the system task info table, not a TaskId. An empty
            // table gives 0.
            var sql = "SELECT MAX(Id) FROM BackupSystemTaskInfoTable";
            var result = await _dbManager.ExecuteScalarAsync(sql);

            if (result == null || result == DBNull.Value)
            {
                return 0; // 如果没有任务，返回0
            }

            return Convert.ToInt64(result);
        }

        /// <summary>
        /// 将DataRow映射到BackupSystemTaskInfo
        /// </summary>
        private BackupSystemTaskInfo MapToSystemTaskInfo(DataRow row)
        {
            // NULL text columns come back as empty strings. The numeric columns must hold values,
            // since Convert throws on DBNull.
            return new BackupSystemTaskInfo
            {
                Id = Convert.ToInt64(row["Id"]),
                TaskId = Convert.ToInt64(row["TaskId"]),
                TotalItemSize = Convert.ToDouble(row["TotalItemSize"]),
                TotalSelectCount = Convert.ToInt32(row["TotalSelectCount"]),
                TargetDirPath = row["TargetDirPath"].ToString(),
                WindowsVersion = row["WindowsVersion"].ToString(),
                IsOnlyCheckSystem = Convert.ToInt32(row["IsOnlyCheckSystem"]),
                BackupMsgSendInfo = row["BackupMsgSendInfo"].ToString()
            };
        }

        #endregion

        #region 备份文件任务信息表相关操作

        /// <summary>
        /// 创建或更新文件任务信息
        /// </summary>
        /// <param name="taskInfo">文件任务信息实体</param>
        /// <returns>记录ID</returns>
        public async Task<long> CreateOrUpdateFileTaskInfoAsync(BackupFileTaskInfo taskInfo)
        {
            // Same INSERT OR REPLACE rule as the system task info: a conflicting row is removed
            // and inserted again, and Id is not taken from it.
            var sql = @"INSERT OR REPLACE INTO BackupFileTaskInfoTable 
                       (TaskId, TotalItemSize, TotalSelectCount, TargetDirPath, BackupMsgSendInfo) 
                       VALUES (@taskId, @totalItemSize, @totalSelectCount, @targetDirPath, @backupMsgSendInfo)";

            var parameters = new[]
            {
                new System.Data.SQLite.SQLiteParameter("@taskId", taskInfo.TaskId),
                new System.Data.SQLite.SQLiteParameter("@totalItemSize", taskInfo.TotalItemSize),
                new System.Data.SQLite.SQLiteParameter("@totalSelectCount", taskInfo.TotalSelectCount),
                new System.Data.SQLite.SQLiteParameter("@targetDirPath", taskInfo.TargetDirPath),
                new System.Data.SQLite.SQLiteParameter("@backupMsgSendInfo", taskInfo.BackupMsgSendInfo)
            };

            // The INSERT yields no value of its own, so the new row id is selected after it.
            var result = await _dbManager.ExecuteScalarAsync(sql + "; SELECT last_insert_rowid();", parameters);
            return Convert.ToInt64(result);
        }

        /// <summary>
        /// 根据任务ID获取文件任务信息
        /// </summary>
        /// <param name="taskId">任务ID</param>
        /// <returns>文件任务信息实体</returns>
        public async Task<BackupFileTaskInfo> GetFileTaskInfoAsync(long taskId)
        {
            var sql = "SELECT * FROM BackupFileTaskInfoTable WHERE TaskId = @taskId";
            var parameters = new[] { new System.Data.SQLite.SQLiteParameter("@taskId", taskId) };

            var dataSet = await _dbManager.ExecuteDataSetAsync(sql, parameters);
            if (dataSet.Tables.Count > 0 && dataSet.Tables[0].Rows.Count > 0)
            {
                var row = dataSet.Tables[0].Rows[0];
                return MapToFileTaskInfo(row);
            }
            
            return null;
        }

        /// <summary>
        /// 获取数据库中最大的文件任务ID
        /// </summary>
        /// <returns>最大文件任务ID</returns>
        public async Task<long> GetMaxFileTaskIdAsync()
        {
            // This reads the highest row Id of the file task info table, not a TaskId. An empty
            // table gives 0.
            var sql = "SELECT MAX(Id) FROM BackupFileTaskInfoTable";
            var result = await _dbManager.ExecuteScalarAsync(sql);

            if (result == null || result == DBNull.Value)
            {
                return 0; // 如果没有任务，返回0
            }

            return Convert.ToInt64(result);
        }

        /// <summary>
        /// 将DataRow映射到BackupFileTaskInfo
        /// </summary>
        private BackupFileTaskInfo MapToFileTaskInfo(DataRow row)
        {
            // Uses the same mapping rules as the system task info: NULL text becomes an empty
            // string, and NULL numbers throw.
            return new BackupFileTaskInfo
            {
                Id = Convert.ToInt64(row["Id"]),
                TaskId = Convert.ToInt64(row["TaskId"]),
                TotalItemSize = Convert.ToDouble(row["TotalItemSize"]),
                TotalSelectCount = Convert.ToInt32(row["TotalSelectCount"]),
                TargetDirPath = row["TargetDirPath"].ToString(),
                BackupMsgSendInfo = row["BackupMsgSendInfo"].ToString()
            };
        }

        #endregion

        #region 备份磁盘或分区任务信息表相关操作

        /// <summary>
        /// 创建或更新磁盘任务信息
        /// </summary>
        /// <param name="taskInfo">磁盘任务信息实体</param>
        /// <returns>记录ID</returns>
        public async Task<long> CreateOrUpdateDiskTaskInfoAsync(BackupDiskOrPartInfo taskInfo)
        {
            // Same INSERT OR REPLACE rule as the file and system task info: a conflicting row is
            // removed and inserted again, without its old Id.
            var sql = @"INSERT OR REPLACE INTO BackupDiskTaskInfoTable 
                       (TaskId, TotalItemSize, TotalSelectCount, TargetDirPath, BackupMsgSendInfo) 
                       VALUES (@taskId, @totalItemSize, @totalSelectCount, @targetDirPath, @backupMsgSendInfo)";

            var parameters = new[]
            {
                new System.Data.SQLite.SQLiteParameter("@taskId", taskInfo.TaskId),
                new System.Data.SQLite.SQLiteParameter("@totalItemSize", taskInfo.TotalItemSize),
                new System.Data.SQLite.SQLiteParameter("@totalSelectCount", taskInfo.TotalSelectCount),
                new System.Data.SQLite.SQLiteParameter("@targetDirPath", taskInfo.TargetDirPath),
                new System.Data.SQLite.SQLiteParameter("@backupMsgSendInfo", taskInfo.BackupMsgSendInfo)
            };

            // The INSERT yields no value of its own, so the new row id is selected after it.
            var result = await _dbManager.ExecuteScalarAsync(sql + "; SELECT last_insert_rowid();", parameters);
            return Convert.ToInt64(result);
        }



        /// <summary>
        /// 根据任务ID获取磁盘任务信息
        /// </summary>
        /// <param name="taskId">任务ID</param>
        /// <returns>磁盘任务信息实体</returns>
        public async Task<BackupDiskOrPartInfo> GetDiskTaskInfoAsync(long taskId)
        {
            var sql = "SELECT * FROM BackupDiskTaskInfoTable WHERE TaskId = @taskId";
            var parameters = new[] { new System.Data.SQLite.SQLiteParameter("@taskId", taskId) };

            var dataSet = await _dbManager.ExecuteDataSetAsync(sql, parameters);
            if (dataSet.Tables.Count > 0 && dataSet.Tables[0].Rows.Count > 0)
            {
                var row = dataSet.Tables[0].Rows[0];
                return MapToDiskTaskInfo(row);
            }
            
            return null;
        }

        /// <summary>
        /// 获取数据库中最大的磁盘任务ID
        /// </summary>
        /// <returns>最大磁盘任务ID</returns>
        public async Task<long> GetMaxDiskTaskIdAsync()
        {
            // This reads the highest row Id of the disk task info table, not a TaskId. An empty
            // table gives 0.
            var sql = "SELECT MAX(Id) FROM BackupDiskTaskInfoTable";
            var result = await _dbManager.ExecuteScalarAsync(sql);

            if (result == null || result == DBNull.Value)
            {
                return 0; // 如果没有任务，返回0
            }

            return Convert.ToInt64(result);
        }

        /// <summary>
        /// 将DataRow映射到BackupDiskOrPartInfo
        /// </summary>
        private BackupDiskOrPartInfo MapToDiskTaskInfo(DataRow row)
        {
            // Uses the same mapping rules as the file task info: NULL text becomes an empty
            // string, and NULL numbers throw.
            return new BackupDiskOrPartInfo
            {
                Id = Convert.ToInt64(row["Id"]),
                TaskId = Convert.ToInt64(row["TaskId"]),
                TotalItemSize = Convert.ToDouble(row["TotalItemSize"]),
                TotalSelectCount = Convert.ToInt32(row["TotalSelectCount"]),
                TargetDirPath = row["TargetDirPath"].ToString(),
                BackupMsgSendInfo = row["BackupMsgSendInfo"].ToString()
            };
        }

        #endregion

        #region 备份任务日志表相关操作

        /// <summary>
        /// 创建备份任务日志
        /// </summary>
        /// <param name="logInfo">日志信息实体</param>
        /// <returns>记录ID</returns>
        public async Task<long> CreateTaskLogAsync(BackupTaskLogInfo logInfo)
        {
            // Only TaskId, OperateType and CreateTime are written, with OperateType stored as its
            // enum integer. HardDeleteBackupTaskAsync removes these rows together with their task.
            var sql = @"INSERT INTO BackupTaskLogTable (TaskId, OperateType, CreateTime) 
                       VALUES (@taskId, @operateType, @createTime)";

            var parameters = new[]
            {
                new System.Data.SQLite.SQLiteParameter("@taskId", logInfo.TaskId),
                new System.Data.SQLite.SQLiteParameter("@operateType", (int)logInfo.OperateType),
                new System.Data.SQLite.SQLiteParameter("@createTime", logInfo.CreateTime)
            };

            // The INSERT yields no value of its own, so the new row id is selected after it.
            var result = await _dbManager.ExecuteScalarAsync(sql + "; SELECT last_insert_rowid();", parameters);
            return Convert.ToInt64(result);
        }

        /// <summary>
        /// 根据任务ID获取日志列表
        /// </summary>
        /// <param name="taskId">任务ID</param>
        /// <returns>日志列表</returns>
        public async Task<List<BackupTaskLogInfo>> GetTaskLogsAsync(long taskId)
        {
            // There is no deleted filter here, so a soft-deleted task still returns its logs.
            // Newest CreateTime comes first.
            var sql = "SELECT * FROM BackupTaskLogTable WHERE TaskId = @taskId ORDER BY CreateTime DESC";
            var parameters = new[] { new System.Data.SQLite.SQLiteParameter("@taskId", taskId) };

            var dataSet = await _dbManager.ExecuteDataSetAsync(sql, parameters);
            var logs = new List<BackupTaskLogInfo>();

            if (dataSet.Tables.Count > 0)
            {
                foreach (DataRow row in dataSet.Tables[0].Rows)
                {
                    // Each row is mapped inline. Convert throws InvalidCastException if any of
                    // these columns is NULL. An OperateType with no matching enum member is kept
                    // as its raw number.
                    logs.Add(new BackupTaskLogInfo
                    {
                        Id = Convert.ToInt64(row["Id"]),
                        TaskId = Convert.ToInt64(row["TaskId"]),
                        OperateType = (BackupLogOperateType)Convert.ToInt32(row["OperateType"]),
                        CreateTime = Convert.ToInt64(row["CreateTime"])
                    });
                }
            }

            return logs;
        }

        /// <summary>
        /// 更新备份任务日志
        /// </summary>
        /// <param name="logInfo">日志信息实体</param>
        /// <returns>是否更新成功</returns>
        public async Task<bool> UpdateTaskLogAsync(BackupTaskLogInfo logInfo)
        {
            // Only OperateType changes; TaskId and CreateTime stay as logged. Returns false when
            // no log has logInfo.Id.
            var sql = @"UPDATE BackupTaskLogTable 
                       SET OperateType = @operateType
                       WHERE Id = @id";

            var parameters = new[]
            {
                new System.Data.SQLite.SQLiteParameter("@operateType", (int)logInfo.OperateType),
                new System.Data.SQLite.SQLiteParameter("@id", logInfo.Id)
            };

            int affectedRows = await _dbManager.ExecuteNonQueryAsync(sql, parameters);
            return affectedRows > 0;
        }

        #endregion
    }
}
