using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using TS.Common;
using WindowsBackUp.Models.BackupDataBase;
using WindowsBackUp.Models;

namespace WindowsBackUp.Manager
{
    /// <summary>
    /// 数据管理
    /// </summary>
    public sealed partial class BackupDataAccessHelper: IDisposable
    {
        /// <summary>
        /// 更新
        /// </summary>
        /// <returns></returns>
        public async Task<bool> UpdateBackupTask(BackupTask task) 
        {
            // Keys are the column names and must match them exactly, including
            // backuo_diskpart_data_tag, which DefaultBackupDiskPartData also reads.
            var paramValues = new Dictionary<string, object>
            {
                 { "task_name", task.TaskName },
                 { "task_type", (int)task.TaskType },
                 { "task_status", task.TaskStatus },
                 { "file_save_path", task.FileSavePath },
                 { "last_success_time", task.LastSuccessTime },
                 { "backuo_diskpart_data_tag", task.BackupDiskPartData },
                 { "is_deleted", task.IsDeleted }
            };

            // Matches on id only, so a task whose id has no row changes nothing, and the method
            // returns false.
            int rows =  await _dbManager.UpdateAsync(
                nameof(BackupTask),
                paramValues,
                $"id = @id",
                new SQLiteParameter("@id", task.TaskId)
            );
            return rows > 0;
        }

        /// <summary>
        /// 插入或更新备份计划信息，
        /// 或者：更新备份计划
        /// 说明：只保存一条记录。
        /// </summary>
        public async Task<long> InsertOrUpdateBackupTask_PlanInfo(TaskExecutePlanInfo info)
        {
            // 1. 参数校验
            if (info == null) throw new ArgumentNullException(nameof(info));

            // 2. 构建参数集合
            var parameters = new Dictionary<string, object>
            {
                { nameof(TaskExecutePlanInfo.TaskId), info.TaskId },
                { nameof(TaskExecutePlanInfo.PlanType), info.PlanType },
                { nameof(TaskExecutePlanInfo.CreateTime), info.CreateTime },
                { nameof(TaskExecutePlanInfo.TimedPlanTime), info.TimedPlanTime },
                { nameof(TaskExecutePlanInfo.TimedTimeType), info.TimedTimeType },
                { nameof(TaskExecutePlanInfo.BehavePlanCount), info.BehavePlanCount },
                { nameof(TaskExecutePlanInfo.CreatedWindowsStartCount), info.CreatedWindowsStartCount },
                { nameof(TaskExecutePlanInfo.IsOpenAutoClean), info.IsOpenAutoClean?0:1 },
                { nameof(TaskExecutePlanInfo.CleanRetainMaxCount), info.CleanRetainMaxCount },
                { nameof(TaskExecutePlanInfo.IsDeleted), info.IsDeleted ? 0 : 1 }
            };

            // Checking for an existing row for this task decides between update and insert, so
            // each task keeps a single plan row.
            var scalar = await _dbManager.ExecuteScalarAsync(
                $@"SELECT TaskId FROM TaskExecutePlanInfo WHERE TaskId = @id",
                new SQLiteParameter("@id", info.TaskId)
            );

            if (scalar != null)
            {
                 await _dbManager.UpdateAsync(
                        nameof(TaskExecutePlanInfo),
                        parameters,
                        $"TaskId = @id",
                        new SQLiteParameter("@id", info.TaskId)
                    );

                // On update this returns the task id that was read back, and the update's row
                // count is ignored. On insert it returns whatever InsertAsync returns.
                var result = Convert.ToInt64(scalar);
                return result;
            }
            else
            {
                var result = await _dbManager.InsertAsync(nameof(TaskExecutePlanInfo), parameters);
                return result;
            }
        }


        /// <summary>
        /// 自动清理：新增一条操作记录
        /// </summary>
        public async Task<long> InsertAutoClearRecord(AutoClearPathInfo record)
        {
            // IsDeleted is written as given here, while the plan table stores its two flags
            // inverted.
            var parameters = new Dictionary<string, object>
             {
                 {nameof(AutoClearPathInfo.TaskId),record.TaskId },
                 {nameof(AutoClearPathInfo.Deleted_Dir_Path),record.Deleted_Dir_Path },
                 {nameof(AutoClearPathInfo.Clear_States),record.Clear_States },
                 {nameof(AutoClearPathInfo.Clear_Type),record.Clear_Type },
                 {nameof(AutoClearPathInfo.IsDeleted),record.IsDeleted }
             };
            return await _dbManager.InsertAsync(nameof(AutoClearPathInfo),parameters);
        }

        /// <summary>
        /// 任务完成，写入一条执行历史
        /// </summary>
        public async Task<long> CreateDocumentTask(BackupTaskLogInfo log) 
        {
            // Both enums are stored as their int values. The failed-path collection is stored as
            // JSON text, and a null collection is written as the text "null", so readers must
            // deserialize it.
            var paramValues = new Dictionary<string, object>
            {
                { nameof(BackupTaskLogInfo.TaskId),log.TaskId },
                { nameof(BackupTaskLogInfo.DocumentId),log.DocumentId },
                { nameof(BackupTaskLogInfo.OperateTime),log.OperateTime },
                { nameof(BackupTaskLogInfo.BackupFilePath),log.BackupFilePath },
                { nameof(BackupTaskLogInfo.BackupFileSize),log.BackupFileSize },
                { nameof(BackupTaskLogInfo.ExcuteStatus),(int)log.ExcuteStatus },
                { nameof(BackupTaskLogInfo.FailedCause),(int)log.FailedCause },
                { nameof(BackupTaskLogInfo.RestoreType),log.RestoreType },
                { nameof(BackupTaskLogInfo.RestorePath),log.RestorePath },
                { nameof(BackupTaskLogInfo.BackupOrRestoreCompleteness),log.BackupOrRestoreCompleteness },
                { nameof(BackupTaskLogInfo.DataDescription),log.DataDescription },
                { nameof(BackupTaskLogInfo.FailedFilePath_Collection),Newtonsoft.Json.JsonConvert.SerializeObject(log.FailedFilePath_Collection) }
            };


            return await _dbManager.InsertAsync(nameof(BackupTaskLogInfo), paramValues);
        }





        #region 查询


        /// <summary>
        /// 查询所有任务
        /// </summary>
        public async Task<List<BackupTask>> QueryAllBackupTask() 
        {
            // There is no is_deleted filter, so soft-deleted tasks are included in the list.
            var paramValues = new SQLiteParameter[0];
            var result = await _dbManager.ExecuteQueryAsync($"SELECT * FROM {nameof(BackupTask)}", paramValues);
            return result.Rows.Cast<DataRow>().Select(MapToBackupTask).ToList();
        }

        /// <summary>
        /// 一对多关联查询
        /// </summary>
        public async Task<List<SuccessDocument>> GetSuccessDocuments(long taskid)
        {
            // Only ExcuteStatus 2 or 3 count as successful. SoftDeleteTaskTree_Collection sets a
            // deleted task's log rows to 4, which drops them from this list.
            string sql = $@"SELECT * FROM {nameof(BackupTaskLogInfo)}
                                WHERE {nameof(BackupTaskLogInfo.TaskId)} = @{nameof(BackupTaskLogInfo.TaskId)} AND 
                                ({nameof(BackupTaskLogInfo.ExcuteStatus)} = 2  OR {nameof(BackupTaskLogInfo.ExcuteStatus)} = 3)";

            var paramValues = new SQLiteParameter[] { new SQLiteParameter($"@{nameof(BackupTaskLogInfo.TaskId)}", taskid) };
            var result = await _dbManager.ExecuteQueryAsync(sql, paramValues);
            return result.Rows.Cast<DataRow>()
                .Select(MapToSuccessDocument)
                .ToList();
        }

        //----------下面是计划和清理信息

        /// <summary>
        /// 查询任务计划信息
        /// 查询最新一个
        /// </summary>
        /// <param name="taskId"></param>
        /// <returns></returns>
        public async Task<TaskExecutePlanInfo> QueryTaskExecutePlan(long taskId)
        {
            // 使用参数化查询避免 SQL 注入
            string sql = $@"SELECT * FROM {nameof(TaskExecutePlanInfo)} WHERE 
                                {nameof(TaskExecutePlanInfo.TaskId)} =@{nameof(TaskExecutePlanInfo.TaskId)}
                          AND {nameof(TaskExecutePlanInfo.IsDeleted)} = 1
                          ORDER BY RowId DESC LIMIT 1";
            // 传递 taskId 参数
            var dataTable = await _dbManager.ExecuteQueryAsync(sql, new SQLiteParameter($"@{nameof(TaskExecutePlanInfo.TaskId)}", taskId));
            // 检查是否有返回结果
            if (dataTable.Rows.Count == 0)
                return null;
            // Only the newest row by RowId is mapped. The query keeps rows whose stored IsDeleted
            // is 1, which is what InsertOrUpdateBackupTask_PlanInfo writes when IsDeleted is
            // false.
            return MapToTaskExecutePlan(dataTable.Rows[0]);
        }



        /// <summary>
        /// 查询最新一个  注，应日志文件发生变化，读取时，需要取最新一条。
        /// </summary>
        /// <param name="TaskId"></param>
        /// <returns></returns>
        public async Task<AutoClearPathInfo> QueryLatestClearRecord(long TaskId)
        {
            // Only the newest record by RowId is read. There is no deleted filter here, so a
            // soft-deleted task's last cleanup record is still returned.
            string sql = $@"SELECT * FROM {nameof(AutoClearPathInfo)}  WHERE 
                            {nameof(AutoClearPathInfo.TaskId)} =@{nameof(AutoClearPathInfo.TaskId)}
                            ORDER BY RowId DESC LIMIT 1";
            var dataTable = await _dbManager.ExecuteQueryAsync(sql,new SQLiteParameter($"@{nameof(AutoClearPathInfo.TaskId)}", TaskId));
            if (dataTable.Rows.Count == 0)
                return null;
            return MapToAutoClearPathInfo(dataTable.Rows[0]);
        }

        /// <summary>
        /// 删除任务
        /// </summary>
        public async Task<bool> SoftDeleteTaskTree_Collection(long taskId)
        {
            // All four tables are marked inside one transaction callback, each command on its
            // connection and transaction. Rows are kept rather than removed. The task id is a
            // long, so it is interpolated directly into the SQL.
            return await _dbManager.ExecuteTransactionAsync(async (conn, transaction) =>
            {
                // 更新主任务
                using (var command = new SQLiteCommand($@"
                    UPDATE BackupTask 
                    SET is_deleted = 1 
                    WHERE id = {taskId}", conn, transaction))
                {
                    await command.ExecuteNonQueryAsync();
                }

                // 更新计划
                using (var command = new SQLiteCommand($@"
                    UPDATE TaskExecutePlanInfo 
                    SET IsDeleted = 0 
                    WHERE TaskId = {taskId}", conn, transaction))
                {
                    await command.ExecuteNonQueryAsync();
                }

                // 更新自动清理记录
                using (var command = new SQLiteCommand($@"
                    UPDATE AutoClearPathInfo 
                    SET is_deleted = 1 
                    WHERE task_id = {taskId}", conn, transaction))
                {
                    await command.ExecuteNonQueryAsync();
                }

                // 更新执行状态
                using (var command = new SQLiteCommand($@"
                    UPDATE BackupTaskLogInfo 
                    SET excute_status = 4 
                    WHERE task_id = {taskId}", conn, transaction))
                {
                    await command.ExecuteNonQueryAsync();
                }
                // The callback itself always reports success, so the result depends on how
                // ExecuteTransactionAsync finishes.
                return true;
            });
        }


        /// <summary>
        /// 查询默认分区方案
        /// </summary>
        /// <returns></returns>
        public async Task<long> DefaultBackupDiskPartData()
        {
            // MIN runs over every task, including soft-deleted ones.
            string sql = $@"SELECT MIN(backuo_diskpart_data_tag) FROM {nameof(BackupTask)}";
            try
            {
                var scalar = await _dbManager.ExecuteScalarAsync(sql);
                // An empty table makes MIN return NULL, which gives 0.
                if (scalar == null || scalar == DBNull.Value)
                    return 0;
                // The proposal is the smallest tag plus one. For example, tags 3, 5 and 7 give 4.
                return Convert.ToInt64(scalar) + 1;
            }
            catch(Exception)
            {
                // Any query or conversion error also yields 0, so a caller cannot tell a failure
                // apart from an empty table.
                return 0;
            }

        }


        #endregion
    }
}
