#nullable disable
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Linq;
using System.Threading.Tasks;
using TS.Language;
using WindowsBackUp.Models.BackupDataBase;
using WindowsBackUp.Models.Enums;

namespace WindowsBackUp.Manager
{
    /// <summary>
    /// 备份数据数据库访问助手类
    /// </summary>
    public sealed partial class BackupDataAccessHelper : IDisposable
    {
        #region 备份任务相关

        /// <summary>获取下一个节点ID</summary>
        public async Task<long> GetNextNodeIdAsync()
        {
            try
            {
                var result = await _dbManager.ExecuteScalarAsync(
                    ExecutionGuard.aup(249313902));
                // A null or DB-null scalar gives 0, otherwise the scalar plus one; for example, a
                // scalar of 41 yields 42.
                return result == null || result == DBNull.Value ? 0 : Convert.ToInt64(result) + 1;
            }
            catch (Exception)
            {
                // Any failure propagates to the caller, so a failed read is not mistaken for an
                // empty table.
                throw;
            }
        }

        /// <summary>获取下一个记录ID</summary>
        public async Task<long> GetNextRecordIdAsync()
        {
            try
            {
                var result = await _dbManager.ExecuteScalarAsync(
                    ExecutionGuard.aup(249313789));
                // Same rule as the node id: null or DB-null gives 0, otherwise the scalar plus
                // one.
                return result == null || result == DBNull.Value ? 0 : Convert.ToInt64(result) + 1;
            }
            catch (Exception)
            {
                throw;
            }
        }

#if false // repeats the built copy in BackupDataAccessHelper.cs / .LogsPlansAndClearPaths.cs (README, "Left out of the build")
        /// <summary>根据类型获取备份任务</summary>
        public async Task<List<BackupTask>> GetBackupTasksByTypeAsync(BackupType backupType)
        {
            string sql = ExecutionGuard.aup(249313534);
            var parameters = new SQLiteParameter[]
            {
                new SQLiteParameter(ExecutionGuard.aup(249313429), (int)backupType)
            };

            var dataTable = await _dbManager.ExecuteQueryAsync(sql, parameters);
            // An empty result gives an empty list, never null.
            return dataTable.Rows.Cast<DataRow>().Select(MapToBackupTask).ToList();
        }
#endif

        /// <summary>在事务中删除任务的关联数据</summary>
        private async Task DeleteTaskRecordsAsync(SQLiteConnection conn, SQLiteTransaction tran, long taskId)
        {
            // These statements run in this order, all bound to the same task id.
            string[] sqls = {
                ExecutionGuard.aup(249314359),
                ExecutionGuard.aup(249314555),
                ExecutionGuard.aup(249314490),
                ExecutionGuard.aup(249314683)
            };
            foreach (var sql in sqls)
            {
                // Each command joins the caller's transaction, so all deletes commit or roll back
                // with the caller's work; an exception propagates to the caller.
                using var cmd = new SQLiteCommand(sql, conn, tran);
                cmd.Parameters.AddWithValue(ExecutionGuard.aup(249308753), taskId);
                await cmd.ExecuteNonQueryAsync();
            }
        }

        #endregion

        #region 备份任务日志相关

        /// <summary>获取计划任务的执行日志</summary>
        /// <param name="taskId">计划任务ID</param>
        /// <returns>日志列表</returns>
        public async Task<List<BackupTaskLogInfo>> GetBackupTaskLogsByTaskIdAsync(long taskId)
        {
            string sql = ExecutionGuard.aup(249312279);
            var parameters = new SQLiteParameter[]
            {
                new SQLiteParameter(ExecutionGuard.aup(249308753), taskId)
            };

            var dataTable = await _dbManager.ExecuteQueryAsync(sql, parameters);
            return dataTable.Rows.Cast<DataRow>().Select(MapToTaskLogInfo).ToList();
        }

        /// <summary>获取备份任务日志数量</summary>
        public async Task<int> GetBackupTaskLogCountAsync()
        {
            var dataTable = await _dbManager.ExecuteQueryAsync(ExecutionGuard.aup(249314914));
            // The count is the number of rows the query returns, so the whole result is loaded to
            // count it.
            return dataTable.Rows.Count;
        }

#if false // repeats the built copy in BackupDataAccessHelper.cs / .LogsPlansAndClearPaths.cs (README, "Left out of the build")
        /// <summary>根据任务ID删除日志</summary>
        public async Task<int> DeleteTaskLogsByTaskIdAsync(long taskId)
        {
            return await _dbManager.DeleteAsync(
                ExecutionGuard.aup(249314385),
                ExecutionGuard.aup(249307352),
                new SQLiteParameter[] { new SQLiteParameter(ExecutionGuard.aup(249308753), taskId) });
        }
#endif
        #endregion

        #region 计划任务执行信息相关
#if false // repeats the built copy in BackupDataAccessHelper.cs / .LogsPlansAndClearPaths.cs (README, "Left out of the build")
        /// <summary>更新计划任务</summary>
        public async Task<bool> UpdateTaskExecutePlanAsync(TaskExecutePlanInfo plan)
        {
            var data = new Dictionary<string, object>
            {
                { ExecutionGuard.aup(249307775), plan.PlanType },
                { ExecutionGuard.aup(249309153), plan.CreateTime },
                { ExecutionGuard.aup(249307759), plan.TimedPlanTime },
                { ExecutionGuard.aup(249307737), plan.TimedTimeType },
                { ExecutionGuard.aup(249307715), plan.BehavePlanCount },
                { ExecutionGuard.aup(249307691), plan.CreatedWindowsStartCount },
                { ExecutionGuard.aup(249307657), plan.IsOpenAutoClean ? 0 : 1 },
                { ExecutionGuard.aup(249307888), plan.CleanRetainMaxCount },
                { ExecutionGuard.aup(249309035), plan.IsDeleted ? 0 : 1 }
            };

            // Every listed column is overwritten from the plan, so the plan must be fully
            // populated before calling.
            var affectedRows = await _dbManager.UpdateAsync(
                ExecutionGuard.aup(249307859),
                data,
                ExecutionGuard.aup(249314614),
                new SQLiteParameter[] { new SQLiteParameter(ExecutionGuard.aup(249314599), plan.Id) });

            // True only when a row matched the plan id.
            return affectedRows > 0;
        }
#endif

#if false // repeats the built copy in BackupDataAccessHelper.cs / .LogsPlansAndClearPaths.cs (README, "Left out of the build")
        /// <summary>逻辑删除计划任务</summary>
        public async Task<bool> SoftDeleteTaskExecutePlanAsync(long taskExecutePlanId)
        {
            // Only the deleted flag is written; all other columns keep their values.
            var data = new Dictionary<string, object>
            {
                { ExecutionGuard.aup(249309035), 0 }
            };

            var affectedRows = await _dbManager.UpdateAsync(
                ExecutionGuard.aup(249307859),
                data,
                ExecutionGuard.aup(249313200),
                new SQLiteParameter[] { new SQLiteParameter(ExecutionGuard.aup(249314599), taskExecutePlanId) });

            return affectedRows > 0;
        }
#endif

        /// <summary>在事务中删除计划任务的关联记录</summary>
        public async Task<bool> DeleteTaskExecutePlanAsync(long taskExecutePlanId)
        {
            var context = new DeleteRelatedRecordsContext { Owner = this, TaskId = taskExecutePlanId };
            // The context carries this helper and the id into the delegate the transaction runner
            // invokes; the result is whatever that runner returns.
            return await _dbManager.ExecuteTransactionAsync(context.DeleteRelatedRecordsAsync);
        }
        #endregion
    }
}
