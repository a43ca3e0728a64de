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
    /// 备份数据访问辅助类
    /// 封装备份记录的CRUD操作，提供高级数据访问接口
    /// </summary>
    public sealed partial class BackupDataAccessHelper : IDisposable
    {
        #region BackupTask CRUD操作

        /// <summary>
        /// 根据ID获取备份任务
        /// </summary>
        /// <param name="taskId">任务ID</param>
        /// <returns>备份任务，不存在则返回null</returns>
        public async Task<BackupTask?> GetBackupTaskByIdAsync(long taskId)
        {
            ThrowIfDisposed();

            var table = await _dbManager.ExecuteQueryAsync(BackupDataBaseConst.SQL.SelectTaskById, new SQLiteParameter("@TaskId", taskId));

            // Only the first row is mapped and any further rows are ignored. An empty result gives
            // null instead of throwing.
            return table.Rows.Count > 0 ? MapToBackupTask(table.Rows[0]) : null;
        }

        /// <summary>
        /// 更新备份任务名称
        /// </summary>
        /// <param name="taskId">任务ID</param>
        /// <param name="taskName">任务名称</param>
        /// <returns>更新是否成功</returns>
        public async Task<bool> UpdateTaskNameAsync(long taskId, string taskName)
        {
            var updateData = new Dictionary<string, object?>
            {
                { BackupDataBaseConst.SQL.ColumnTaskName, taskName }
            };

            var updatedRows = await _dbManager.UpdateAsync(
                BackupDataBaseConst.SQL.TableBackupTask,
                updateData,
                $"{BackupDataBaseConst.SQL.ColumnTaskId} = @{BackupDataBaseConst.SQL.ColumnTaskId}",
                new SQLiteParameter("@TaskId", taskId));

            // False when no row matches the id, for example when the task has already been
            // deleted.
            return updatedRows > 0;
        }

        /// <summary>
        /// 删除备份任务
        /// </summary>
        /// <param name="taskId">任务ID</param>
        /// <returns>删除是否成功</returns>
        public Task<bool> DeleteBackupTaskAsync(long taskId)
        {
            // Deleting the related records and the task row in one transaction means a failure in
            // either step rolls back both, so no orphaned rows or half-deleted task remain.
            return RunTransactionAsync(async (conn, transaction) =>
            {
                // Related records are removed first so that no row still refers to this task id
                // when the task row itself is deleted.
                await DeleteRelatedRecordsAsync(taskId, conn, transaction);

                // 删除主任务记录
                using var deleteCommand = new SQLiteCommand(
                    $"DELETE FROM {BackupDataBaseConst.SQL.TableBackupTask} WHERE {BackupDataBaseConst.SQL.ColumnTaskId} = @TaskId",
                    conn, transaction);
                deleteCommand.Parameters.AddWithValue("@TaskId", taskId);
                await deleteCommand.ExecuteNonQueryAsync();

                // The result is true whether or not a task row with this id existed, because the
                // count from the delete is not checked.
                return true;
            });
        }

        #region 统计和高级查询

        /// <summary>
        /// 获取统计信息
        /// </summary>
        /// <returns>统计信息</returns>
        public async Task<TaskStatistics> GetStatisticsAsync()
        {
            const string totalCountSql = BackupDataBaseConst.SQL.CountAllTasks;
            const string systemCountSql = BackupDataBaseConst.SQL.CountSystemTasks;
            const string fileCountSql = BackupDataBaseConst.SQL.CountFileTasks;
            const string diskCountSql = BackupDataBaseConst.SQL.CountDiskTasks;

            // The four counts come from separate queries with no shared transaction, so a task
            // added or removed between them can make the type counts disagree with the total.
            // Convert.ToInt32 turns a null result into 0.
            var totalCount = Convert.ToInt32(await _dbManager.ExecuteScalarAsync(totalCountSql));
            var systemCount = Convert.ToInt32(await _dbManager.ExecuteScalarAsync(systemCountSql));
            var fileCount = Convert.ToInt32(await _dbManager.ExecuteScalarAsync(fileCountSql));
            var diskCount = Convert.ToInt32(await _dbManager.ExecuteScalarAsync(diskCountSql));

            return new TaskStatistics
            {
                TotalTasks = totalCount,
                SystemTasks = systemCount,
                FileTasks = fileCount,
                DiskTasks = diskCount
            };
        }
        #endregion
        #endregion

        #region BackupSystemTaskInfo CRUD操作

        /// <summary>
        /// 保存系统备份任务信息
        /// </summary>
        /// <param name="systemTaskInfo">系统备份任务信息</param>
        /// <returns>保存后的任务ID</returns>
        public async Task<long> SaveSystemTaskInfoAsync(BackupSystemTaskInfo systemTaskInfo)
        {
            // 检查记录是否存在
            object? existingId = await _dbManager.ExecuteScalarAsync(BackupDataBaseConst.SQL.IsExistSystemTask, new SQLiteParameter("@TaskId", systemTaskInfo.TaskId));

            // A non-null result means a record for this task id already exists, so it is updated
            // in place rather than inserted a second time.
            if (existingId != null)
            {
                // 更新记录
                var updateData = new Dictionary<string, object?>
                {
                    { BackupDataBaseConst.SQL.ColumnTotalItemSize, systemTaskInfo.TotalItemSize },
                    { BackupDataBaseConst.SQL.ColumnTotalSelectCount, systemTaskInfo.TotalSelectCount },
                    { BackupDataBaseConst.SQL.ColumnTargetDirPath, systemTaskInfo.TargetDirPath },
                    { BackupDataBaseConst.SQL.ColumnWindowsVersion, systemTaskInfo.WindowsVersion },
                    { BackupDataBaseConst.SQL.ColumnIsOnlyCheckSystem, systemTaskInfo.IsOnlyCheckSystem },
                    { BackupDataBaseConst.SQL.ColumnBackupMsgSendInfo, systemTaskInfo.BackupMsgSendInfo }
                };

                await _dbManager.UpdateAsync(
                    BackupDataBaseConst.SQL.TableBackupSystemTaskInfo,
                    updateData,
                    $"{BackupDataBaseConst.SQL.ColumnTaskId} = @{BackupDataBaseConst.SQL.ColumnTaskId}",
                    new SQLiteParameter("@TaskId", systemTaskInfo.TaskId));

                // In this branch the returned id is the value read by the existence query, not the
                // number of rows the update touched.
                return Convert.ToInt64(existingId);
            }
            else
            {
                // 插入新记录
                var insertData = new Dictionary<string, object?>
                {
                    { BackupDataBaseConst.SQL.ColumnTaskId, systemTaskInfo.TaskId },
                    { BackupDataBaseConst.SQL.ColumnTotalItemSize, systemTaskInfo.TotalItemSize },
                    { BackupDataBaseConst.SQL.ColumnTotalSelectCount, systemTaskInfo.TotalSelectCount },
                    { BackupDataBaseConst.SQL.ColumnTargetDirPath, systemTaskInfo.TargetDirPath },
                    { BackupDataBaseConst.SQL.ColumnWindowsVersion, systemTaskInfo.WindowsVersion },
                    { BackupDataBaseConst.SQL.ColumnIsOnlyCheckSystem, systemTaskInfo.IsOnlyCheckSystem },
                    { BackupDataBaseConst.SQL.ColumnBackupMsgSendInfo, systemTaskInfo.BackupMsgSendInfo}
                };

                // TaskId is written explicitly so the new row is linked to its task.
                return await _dbManager.InsertAsync(BackupDataBaseConst.SQL.TableBackupSystemTaskInfo, insertData);
            }
        }

        #endregion

        #region BackupFileTaskInfo CRUD操作

        /// <summary>
        /// 获取文件备份任务信息
        /// </summary>
        /// <param name="taskId">任务ID</param>
        /// <returns>文件备份任务信息，不存在返回null</returns>
        public async Task<BackupFileTaskInfo?> GetBackupFileTaskInfoAsync(long taskId)
        {
            const string Sql = BackupDataBaseConst.SQL.SelectFIleTasksByTaskId;
            var table = await _dbManager.ExecuteQueryAsync(Sql, new SQLiteParameter("@TaskId", taskId));

            return table.Rows.Count > 0 ? MapToFileTaskInfo(table.Rows[0]) : null;
        }

        #endregion

        /// <summary>
        /// 获取成功备份文档记录
        /// </summary>
        /// <param name="taskId">任务ID</param>
        /// <returns>成功文档记录，不存在返回null</returns>
        public async Task<SuccessDocument?> GetSuccessDocumentAsync(long taskId)
        {
            const string Sql = BackupDataBaseConst.SQL.SelectSuccessDocumentsByTaskId;
            var table = await _dbManager.ExecuteQueryAsync(Sql, new SQLiteParameter("@TaskId", taskId));

            return table.Rows.Count > 0 ? MapToSuccessDocument(table.Rows[0]) : null;
        }

        /// <summary>
        /// 获取自动清理路径列表
        /// </summary>
        /// <returns>自动清理路径列表</returns>
        public async Task<List<AutoClearPathInfo>> GetAutoClearPathListAsync()
        {
            const string Sql = BackupDataBaseConst.SQL.SelectBackupPathsPathToClean;
            var table = await _dbManager.ExecuteQueryAsync(Sql, [new SQLiteParameter("@IsClean", (object)0), new SQLiteParameter("@IsEnable", 1)]);

            // An empty result table gives an empty list, never null.
            return table.Rows.Cast<DataRow>()
                      .Select(MapToAutoClearPathInfo)
                      .ToList();
        }

        /// <summary>
        /// 删除自动清理路径
        /// </summary>
        /// <param name="taskId">任务ID</param>
        /// <returns>删除的行数</returns>
        public async Task<int> DeleteAutoClearPathAsync(long taskId)
        {
            return await _dbManager.DeleteAsync(
                BackupDataBaseConst.SQL.TableAutoClearPath,
                $"{BackupDataBaseConst.SQL.ColumnTaskId} = @{BackupDataBaseConst.SQL.ColumnTaskId}",
                new SQLiteParameter(BackupDataBaseConst.SQL.ColumnTaskId, taskId));
        }
    }
}
