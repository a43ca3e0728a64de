#nullable disable warnings
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Linq;
using System.Threading.Tasks;
using WindowsBackUp.Models.BackupDataBase;

namespace WindowsBackUp.Manager
{
    /// <summary>
    /// 备份与恢复数据库操作助手类 - 业务逻辑层
    /// 实现IDisposable模式进行资源管理
    /// </summary>
    public sealed partial class BackupDataAccessHelper : IDisposable
    {
        #region 备份任务相关操作

        /// <summary>
        /// 异步获取下一个可用ID
        /// </summary>
        /// <returns>当前最大值加1，无记录或失败返回0</returns>
        public async Task<long> GetNextIdAsync()
        {
            try
            {
                // An empty parameter array is passed, so the query text must take no parameters.
                var result = await _dbManager.ExecuteScalarAsync(ExecutionGuard.aup(249313746), new SQLiteParameter[0]);
                // A null result covers no row and DBNull covers an aggregate over no rows. Both
                // give 0, the same value as the failure path, so callers cannot tell an empty
                // table from an error.
                if (result == null || result == DBNull.Value)
                {
                    return 0;
                }

                // The stored value is converted to long before adding one, e.g. 41 gives 42.
                return Convert.ToInt64(result) + 1;
            }
            catch (Exception)
            {
                // Any exception is swallowed here and reported as 0.
                return 0;
            }
        }

        /// <summary>
        /// 异步按ID删除记录
        /// </summary>
        /// <param name="id">记录ID</param>
        /// <returns>是否成功</returns>
        public async Task<bool> DeleteByIdAsync(long id)
        {
            // Zero affected rows means no row had this id and gives false. Database errors are not
            // caught here and reach the caller.
            var affectedRows = await _dbManager.DeleteAsync(ExecutionGuard.aup(249307859), "Id = @id",
                new SQLiteParameter("@id", id));

            return affectedRows > 0;
        }

        /// <summary>
        /// 异步重置指定任务的状态值为0
        /// </summary>
        /// <param name="taskId">任务ID</param>
        /// <returns>是否成功</returns>
        public async Task<bool> ResetPendingStateAsync(long taskId)
        {
            var data = new Dictionary<string, object>
            {
                [ExecutionGuard.aup(249309052)] = 0
            };

            var affectedRows = await _dbManager.UpdateAsync(ExecutionGuard.aup(249309018), data, "Id = @id",
                new SQLiteParameter("@id", taskId));

            return affectedRows > 0;
        }

#if false // repeats the built copy in BackupDataAccessHelper.cs against tables nothing else uses (README, "Left out of the build")
        /// <summary>
        /// 异步获取所有备份任务
        /// </summary>
        /// <returns>备份任务列表</returns>
        public async Task<List<BackupTask>> GetAllBackupTasksAsync()
        {
            var dataTable = await _dbManager.ExecuteQueryAsync(@"
        SELECT Id, Description, WorkType, ExecuteModel, ExecuteIntervalType, ExecuteInterval, 
               ExecuteTime, LastExecuteTime, State, SourceType
        FROM BackupTask ORDER BY Id DESC");

            // The list keeps the query order, so the highest Id comes first.
            return dataTable.Rows.Cast<DataRow>().Select(MapToBackupTask).ToList();
        }
#endif

        #endregion

        #region 系统任务信息相关操作

        /// <summary>
        /// 异步获取指定任务的系统任务信息
        /// </summary>
        /// <param name="taskId">任务ID</param>
        /// <returns>系统任务信息，如果不存在返回null</returns>
        public async Task<BackupSystemTaskInfo> GetSystemTaskInfoByTaskIdAsync(long taskId)
        {
            string sql = @"
        SELECT Id, Task_Id, Enabled, UserName, UserPassword, LastRunTime, NextRunTime, 
               Status, LastRunResult, Flags, OperateTime
        FROM BackupSystemTaskInfo WHERE Task_Id = @taskId LIMIT 1";

            var parameters = new[] { new SQLiteParameter("@taskId", taskId) };
            var dataTable = await _dbManager.ExecuteQueryAsync(sql, parameters);

            // LIMIT 1 keeps only the first row when several rows share a Task_Id. No match gives
            // null.
            return dataTable.Rows.Count > 0 ? MapToSystemTaskInfo(dataTable.Rows[0]) : null;
        }

        #endregion

        #region 备份成功文档操作

        /// <summary>
        /// 异步插入备份成功文档
        /// </summary>
        /// <param name="document">备份成功文档</param>
        /// <returns>新文档ID</returns>
        public async Task<long> InsertSuccessDocumentAsync(SuccessDocument document)
        {
            // Flags always starts at 0 on insert. Id is not supplied, so the new key comes back
            // from InsertAsync.
            var data = new Dictionary<string, object>
            {
                ["Task_Id"] = document.TaskId,
                ["Name"] = document.Name,
                ["BackupGuid"] = document.BackupGuid,
                ["BackupExtent"] = (int)document.BackupExtent,
                ["SuccessTime"] = document.SuccessTime,
                ["FilePath"] = document.FilePath,
                ["Flags"] = 0
            };

            return await _dbManager.InsertAsync("SuccessDocument", data);
        }

#if false // repeats the built copy in BackupDataAccessHelper.cs against tables nothing else uses (README, "Left out of the build")
        /// <summary>
        /// 异步更新备份成功文档
        /// </summary>
        /// <param name="document">备份成功文档</param>
        /// <returns>是否成功</returns>
        public async Task<bool> UpdateSuccessDocumentAsync(SuccessDocument document)
        {
            // Task_Id is left out, so an update never moves a document to another task.
            var data = new Dictionary<string, object>
            {
                ["Name"] = document.Name,
                ["BackupGuid"] = document.BackupGuid,
                ["BackupExtent"] = (int)document.BackupExtent,
                ["SuccessTime"] = document.SuccessTime,
                ["FilePath"] = document.FilePath,
                ["Flags"] = document.IsDeleted
            };

            // The row is chosen by Archive_Id, not by TaskId.
            var affectedRows = await _dbManager.UpdateAsync("SuccessDocument", data, "Id = @id",
                new SQLiteParameter("@id", document.Archive_Id));

            return affectedRows > 0;
        }
#endif

        #endregion

        #region 备份任务日志操作

        /// <summary>
        /// 异步更新备份任务日志信息
        /// </summary>
        /// <param name="logTask">备份任务日志</param>
        /// <returns>是否成功</returns>
        public async Task<bool> UpdateBackupTaskLogAsync(BackupTaskLogInfo logTask)
        {
            try
            {
                // Enums are stored as int, and FailedFilePath_Collection is stored as JSON text. A
                // null collection is written as the text null.
                var data = new Dictionary<string, object>
                {
                    ["DocumentId"] = logTask.DocumentId,
                    ["OperateTime"] = logTask.OperateTime,
                    ["BackupFilePath"] = logTask.BackupFilePath,
                    ["BackupFileSize"] = logTask.BackupFileSize,
                    ["ExcuteStatus"] = (int)logTask.ExcuteStatus,
                    ["FailedCause"] = (int)logTask.FailedCause,
                    ["RestoreType"] = logTask.RestoreType,
                    ["RestorePath"] = logTask.RestorePath,
                    ["BackupOrRestoreCompleteness"] = logTask.BackupOrRestoreCompleteness,
                    ["DataDescription"] = logTask.DataDescription,
                    ["FailedFilePath"] = Newtonsoft.Json.JsonConvert.SerializeObject(logTask.FailedFilePath_Collection)
                };

                var affectedRows = await _dbManager.UpdateAsync("BackupTaskLogInfo", data, "Id = @id",
                    new SQLiteParameter("@id", logTask.Id));
                return affectedRows > 0;
            }
            catch (Exception ex)
            {
                // Failures are logged and reported as false, not thrown.
                WriteLogMessage("BackupDataAccessHelper.cs", "UpdateBackupTaskLogAsync", $"Error: {ex.Message}");
                return false;
            }
        }

        /// <summary>
        /// 异步完成任务日志操作 (事务批量操作)
        /// </summary>
        /// <param name="logIds">需要删除的日志ID列表</param>
        /// <returns>是否成功</returns>
        public async Task<bool> CompleteTaskLogOperationAsync(List<long> logIds, int status)
        {
            // A null or empty list counts as success and never touches the database.
            if (logIds == null || logIds.Count == 0)
            {
                return true;
            }

            var commands = new List<Tuple<string, SQLiteParameter[]>>();

            foreach (var id in logIds)
            {
                // Each id gets its own DELETE with its own parameter object, so parameters are not
                // shared between commands.
                commands.Add(new Tuple<string, SQLiteParameter[]>(
                    "DELETE FROM BackupTaskLogInfo WHERE Id = @id",
                    new[] { new SQLiteParameter("@id", id) }
                ));
            }

            // The result comes straight from ExecuteBatchAsync.
            return await _dbManager.ExecuteBatchAsync(commands);
        }

        #endregion

        #region 自动清理路径记录处理方法

        /// <summary>
        /// 异步获取所有自动清理路径信息
        /// </summary>
        /// <returns>自动清理路径信息列表</returns>
        public async Task<List<AutoClearPathInfo>> GetAllAutoClearPathsAsync()
        {
            string sql = @"
        SELECT Id, FilePath, IsFile, CreateTime, LastClearTime, AutoClearEnabled
        FROM AutoClearPathInfo
        WHERE AutoClearEnabled = @enabled OR AutoClearEnabled = @other
        ORDER BY Id";

            var parameters = new[]
            {
        new SQLiteParameter("@enabled", 1),
        new SQLiteParameter("@other", 0)
    };

            var dataTable = await _dbManager.ExecuteQueryAsync(sql, parameters);
            // The list keeps the query order, ascending by Id.
            return dataTable.Rows.Cast<DataRow>().Select(MapToAutoClearPathInfo).ToList();
        }

        #endregion
    }
}
