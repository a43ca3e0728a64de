using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using WindowsBackUp.Models.BackupDataBase;
using WindowsBackUp.Models.Enums;

namespace WindowsBackUp.Manager
{
    /// <summary>
    /// 备份任务文件/文件夹记录表数据库增删改查操作助手类
    /// 技术栈：C# + SQLite + 异步编程（async/await）
    /// </summary>
    public sealed partial class BackupDataAccessHelper : IDisposable
    {
        /// <summary>
        /// Returns null when the task has no row; if several rows match, only the first is mapped.
        /// </summary>
        public async Task<WindowsBackUp.Models.BackupDataBase.BackupDiskOrPartInfo> GetBackupDiskOrPartInfoByTaskIdAsync(long 
taskId)
        {
            string sql = ExecutionGuard.aup(249313413);
            var parameters = new System.Data.SQLite.SQLiteParameter[1];
            parameters[0] = new System.Data.SQLite.SQLiteParameter(ExecutionGuard.aup(249308753), taskId);
            var data = await _dbManager.ExecuteQueryAsync(sql, parameters);
            if (data.Rows.Count == 0)
                return null;
            return MapToDiskTaskInfo(data.Rows[0]);
        }
        public async Task<System.Collections.Generic.List<WindowsBackUp.Models.BackupDataBase.BackupTaskLogInfo>> 
GetBackupTaskLogsByDayAsync(WindowsBackUp.Models.Enums.BackupLogType logType)
        {
            string path = ExecutionGuard.aup(249312863);
            var parameter = new System.Data.SQLite.SQLiteParameter[1];
            parameter[0] = new System.Data.SQLite.SQLiteParameter(ExecutionGuard.aup(249308866), (int)logType);
            var data = await _dbManager.ExecuteQueryAsync(path, parameter);
            // No matching rows gives an empty list, never null.
            return (from System.Data.DataRow d in data.Rows select MapToTaskLogInfo(d)).ToList();
        }
        public async System.Threading.Tasks.Task<bool> DeleteBackupTaskInfoAsync(long taskId)
        {
            int rowsAffected = await _dbManager.DeleteAsync(ExecutionGuard.aup(249314385), ExecutionGuard.aup(249314614), new 
System.Data.SQLite.SQLiteParameter[1]
            {
                new System.Data.SQLite.SQLiteParameter(ExecutionGuard.aup(249314599), taskId)
            });
            // False also covers a task id that has no row.
            return rowsAffected > 0;
        }
        public async System.Threading.Tasks.Task<long> InsertOrUpdateBackupTaskInfoAsync(WindowsBackUp.Models.BackupDataBase.BackupFileTaskInfo file)
        {
            long result;
            // A non-null scalar means a row already exists for this task, so it is updated in
            // place; otherwise a new row is inserted.
            if (await _dbManager.ExecuteScalarAsync(ExecutionGuard.aup(249307328), new System.Data.SQLite.SQLiteParameter[1]
            {
                new System.Data.SQLite.SQLiteParameter(ExecutionGuard.aup(249308753), file.TaskId)
            }) is object objSingle)
            {
                // TaskId is left out here because it is the match key of the update below.
                System.Collections.Generic.Dictionary<string, object> data = new System.Collections.Generic.Dictionary<string, object>
                {
                    [ExecutionGuard.aup(249307225)] = file.TotalItemSize,
                    [ExecutionGuard.aup(249307203)] = file.TotalSelectCount,
                    [ExecutionGuard.aup(249307178)] = file.TargetDirPath,
                    [ExecutionGuard.aup(249307156)] = file.BackupMsgSendInfo
                };
                await _dbManager.UpdateAsync(ExecutionGuard.aup(249307518), data, ExecutionGuard.aup(249307352), new 
System.Data.SQLite.SQLiteParameter[1]
                {
                    new System.Data.SQLite.SQLiteParameter(ExecutionGuard.aup(249308753), file.TaskId)
                });
                // The update's row count is ignored; the id comes from the earlier lookup, not
                // from UpdateAsync.
                result = System.Convert.ToInt64(objSingle);
            }
            else
            {
                System.Collections.Generic.Dictionary<string, object> data2 = new 
System.Collections.Generic.Dictionary<string, object>
                {
                    [ExecutionGuard.aup(249308852)] = file.TaskId,
                    [ExecutionGuard.aup(249307225)] = file.TotalItemSize,
                    [ExecutionGuard.aup(249307203)] = file.TotalSelectCount,
                    [ExecutionGuard.aup(249307178)] = file.TargetDirPath,
                    [ExecutionGuard.aup(249307156)] = file.BackupMsgSendInfo
                };
                // On insert, the returned id is whatever InsertAsync reports for the new row.
                result = await _dbManager.InsertAsync(ExecutionGuard.aup(249307518), data2);
            }
            return result;
        }
        public async System.Threading.Tasks.Task<System.Collections.Generic.List<WindowsBackUp.Models.BackupDataBase.BackupTaskLogInfo>> GetBackupTaskLogsByPageAsync(int pageNumber, int itemsPerPage)
        {
            string sql = ExecutionGuard.aup(249315032);
            // The second value is itemsPerPage * pageNumber, e.g. 20 per page and pageNumber 2
            // gives 40; pageNumber 0 gives 0.
            System.Data.SQLite.SQLiteParameter[] parameters = new System.Data.SQLite.SQLiteParameter[2]
            {
                new System.Data.SQLite.SQLiteParameter(ExecutionGuard.aup(249315150), itemsPerPage),
                new System.Data.SQLite.SQLiteParameter(ExecutionGuard.aup(249315134), itemsPerPage * pageNumber)
            };
            var data = await _dbManager.ExecuteQueryAsync(sql, parameters);
            return (from System.Data.DataRow d in data.Rows select MapToTaskLogInfo(d)).ToList();
        }
        public async System.Threading.Tasks.Task<System.Collections.Generic.List<WindowsBackUp.Models.BackupDataBase.BackupTaskLogInfo>> GetBackupTaskLogsAsync()
        {
            string sQLText = ExecutionGuard.aup(249313809);
            // An empty array is passed rather than null because the query takes no parameters.
            var data = await _dbManager.ExecuteQueryAsync(sQLText, new System.Data.SQLite.SQLiteParameter[0]);
            return (from System.Data.DataRow d in data.Rows select MapToTaskLogInfo(d)).ToList();
        }
        public async System.Threading.Tasks.Task<bool> UpdateBackupTaskLogStatusAsync(long taskId)
        {
            // Both fields are set to 1 on every log row that matches the task.
            Dictionary<string, object> updateData = new Dictionary<string, object>
            {
                { ExecutionGuard.aup(249309035), 1 },
                { ExecutionGuard.aup(249308815), 1 }
            };
            int rowsAffected = await _dbManager.UpdateAsync(ExecutionGuard.aup(249309018), updateData, ExecutionGuard.aup(249314614), new 
System.Data.SQLite.SQLiteParameter[1]
            {
                new System.Data.SQLite.SQLiteParameter(ExecutionGuard.aup(249314599), taskId)
            });
            // A task with no log rows gives false, not an error.
            return rowsAffected > 0;
        }
    }
}
