using WindowsBackUp.Models.BackupDataBase;
using CommonRegister.Db;
using System;
using System.Data;
using System.Collections.Generic;
using System.Threading.Tasks;
using WindowsBackUp.Models.Enums;
using WindowsBackUp.Views;
using Newtonsoft.Json;

namespace WindowsBackUp.Manager
{
    /// <summary>
    /// 备份和恢复数据库管理层，如果需要执行异步方法，使用AsyncHelper来执行异步方法
    /// </summary>
    public sealed partial class BackupDataAccessHelper : IDisposable
    {
        #region 任务日志表操作

        /// <summary>
        /// 分页查询所有任务日志（按操作时间降序）
        /// </summary>
        /// <param name="pageIndex">分页下标：0，1，2…</param>
        /// <param name="pageSize">页大小</param>
        /// <returns>任务日志集合</returns>
        public async Task<List<BackupTaskLogInfo>> GetAllTaskLogsAsync(int pageIndex = 0, int pageSize = 100)
        {
            // Every public method checks the flag first, so calls made after Dispose fail before
            // any database access.
            ThrowIfDisposed();
            // Rows are skipped page by page, for example pageIndex 2 with pageSize 100 gives
            // offset 200, the 201st row onward. The product is an int, so very large values wrap
            // around without an error.
            int offset = pageIndex * pageSize;
            string sql = ExecutionGuard.aup(248872009);
            var param = new Dictionary<string, object>
            {
                [LanguageManager.Translate(ExecutionGuard.aup(249316368))] = pageSize,
                [ExecutionGuard.aup(249316353)] = offset
            };

            DataTable dt = await _dbManager.ExecuteQueryAsync(sql, param);

            // An empty result gives an empty list, never null. The same holds for every list query
            // in this class.
            var list = new List<BackupTaskLogInfo>();
            foreach (DataRow row in dt.Rows)
            {
                list.Add(MapToTaskLogInfo(row));
            }
            return list;
        }

        /// <summary>
        /// 按操作时间范围查询日志（新增时间筛选方法）
        /// </summary>
        /// <param name="startTime">开始时间戳（毫秒）</param>
        /// <param name="endTime">结束时间戳（毫秒）</param>
        /// <returns>时间段内的日志集合</returns>
        public async Task<List<BackupTaskLogInfo>> GetTaskLogsByDateRangeAsync(long startTime, long endTime)
        {
            ThrowIfDisposed();
            string sql = ExecutionGuard.aup(248876191);
            var param = new Dictionary<string, object>
            {
                [ExecutionGuard.aup(249316337)] = startTime,
                [ExecutionGuard.aup(249316129)] = endTime
            };

            DataTable dt = await _dbManager.ExecuteQueryAsync(sql, param);
            var list = new List<BackupTaskLogInfo>();
            foreach (DataRow row in dt.Rows)
            {
                list.Add(MapToTaskLogInfo(row));
            }
            return list;
        }

        /// <summary>
        /// 查询孤立日志（关联的任务/文档已被删除）
        /// </summary>
        /// <returns>孤立日志集合</returns>
        public async Task<List<BackupTaskLogInfo>> GetOrphanTaskLogsAsync()
        {
            ThrowIfDisposed();
            string sql = ExecutionGuard.aup(248881669);
            DataTable dt = await _dbManager.ExecuteQueryAsync(sql);

            var list = new List<BackupTaskLogInfo>();
            foreach (DataRow row in dt.Rows)
            {
                list.Add(MapToTaskLogInfo(row));
            }
            return list;
        }

        /// <summary>
        /// 按任务状态筛选日志（处理中/成功等）
        /// </summary>
        /// <param name="status">操作状态</param>
        /// <returns>筛选后的日志</returns>
        public async Task<List<BackupTaskLogInfo>> GetTaskLogsByStatusAsync(BackupLogType status)
        {
            ThrowIfDisposed();
            string sql = ExecutionGuard.aup(248867370);
            var param = new Dictionary<string, object>
            {
                [ExecutionGuard.aup(249316114)] = (int)status,
                [ExecutionGuard.aup(249316094)] = (int)status
            };

            DataTable dt = await _dbManager.ExecuteQueryAsync(sql, param);
            var list = new List<BackupTaskLogInfo>();
            foreach (DataRow row in dt.Rows)
            {
                list.Add(MapToTaskLogInfo(row));
            }
            return list;
        }

        /// <summary>
        /// 删除指定ID的日志记录
        /// </summary>
        /// <param name="logId">日志记录ID</param>
        /// <returns>删除成功返回true</returns>
        public async Task<bool> DeleteTaskLogAsync(long logId)
        {
            ThrowIfDisposed();
            string sql = ExecutionGuard.aup(248881650);
            var param = new Dictionary<string, object> { ["@d"] = logId };
            int result = await _dbManager.ExecuteAsync(sql, param);
            // A missing id returns false instead of throwing.
            return result > 0;
        }

        /// <summary>
        /// 批量删除指定任务关联的所有日志
        /// </summary>
        /// <param name="taskId">备份任务ID</param>
        /// <returns>删除的记录数</returns>
        public async Task<int> DeleteTaskLogsByTaskIdAsync(long taskId)
        {
            ThrowIfDisposed();
            string sql = ExecutionGuard.aup(248824206);
            var param = new Dictionary<string, object> { [LanguageManager.Translate(ExecutionGuard.aup(249317878))] = taskId };
            // Returns the number of deleted rows, 0 when the task had no logs.
            return await _dbManager.ExecuteAsync(sql, param);
        }

        /// <summary>
        /// 批量删除指定备份文档关联的所有日志
        /// </summary>
        /// <param name="documentId">备份文档ID</param>
        /// <returns>删除的记录数</returns>
        public async Task<int> DeleteTaskLogsByDocumentIdAsync(long documentId)
        {
            ThrowIfDisposed();
            string sql = ExecutionGuard.aup(248825927);
            var param = new Dictionary<string, object> { [ExecutionGuard.aup(249318801)] = documentId };
            return await _dbManager.ExecuteAsync(sql, param);
        }

        /// <summary>
        /// 映射 DataRow 到 TaskLogInfo（解析JSON失败项）
        /// </summary>
        private BackupTaskLogInfo MapToTaskLogInfo(DataRow row)
        {
            // A database NULL arrives as DBNull, whose ToString() is empty, so it maps to an empty
            // dictionary. Text that is not a JSON object with integer keys makes JsonConvert
            // throw, and that exception ends every list query that maps the row.
            string failedJson = row[ExecutionGuard.aup(249314419)]?.ToString();
            // 解析JSON失败项（空则返回空字典）
            var failedMap = string.IsNullOrEmpty(failedJson) 
                ? new Dictionary<int, string>() 
                : JsonConvert.DeserializeObject<Dictionary<int, string>>(failedJson);

            // Numeric columns must not be NULL, because Convert.ToInt64 and Convert.ToInt32 throw
            // on DBNull. Text columns read through ?.ToString() become an empty string instead.
            return new BackupTaskLogInfo
            {
                Id = Convert.ToInt64(row[ExecutionGuard.aup(249304959)]),
                TaskId = Convert.ToInt64(row[ExecutionGuard.aup(249308852)]),
                DocumentId = Convert.ToInt64(row[ExecutionGuard.aup(249307983)]),
                OperateTime = Convert.ToInt64(row[ExecutionGuard.aup(249307965)]),
                BackupFilePath = row[ExecutionGuard.aup(249307946)]?.ToString(),
                BackupFileSize = Convert.ToInt64(row[ExecutionGuard.aup(249307923)]),
                ExcuteStatus = (BackupLogType)Convert.ToInt32(row[ExecutionGuard.aup(249308156)]),
                FailedCause = (ErrorCode)Convert.ToInt32(row[ExecutionGuard.aup(249308136)]),
                RestoreType = Convert.ToInt32(row[ExecutionGuard.aup(249308117)]),
                RestorePath = row[ExecutionGuard.aup(249308098)]?.ToString(),
                BackupOrRestoreCompleteness = row[ExecutionGuard.aup(249308079)]?.ToString(),
                DataDescription = row[ExecutionGuard.aup(249308042)]?.ToString(),
                FailedFilePath_Collection = failedMap
            };
        }
        #endregion
        #region 任务执行计划表操作

        /// <summary>
        /// 辅助方法：TaskExecutePlanInfo 映射
        /// </summary>
        private TaskExecutePlanInfo MapToTaskExecutePlan(DataRow row)
        {
            return new TaskExecutePlanInfo
            {
                Id = Convert.ToInt64(row[ExecutionGuard.aup(249304959)]),
                TaskId = Convert.ToInt64(row[ExecutionGuard.aup(249308852)]),
                PlanType = Convert.ToInt32(row[ExecutionGuard.aup(249307775)]),
                CreateTime = Convert.ToInt64(row[ExecutionGuard.aup(249309153)]),
                TimedPlanTime = Convert.ToInt64(row[ExecutionGuard.aup(249307759)]),
                TimedTimeType = Convert.ToInt32(row[ExecutionGuard.aup(249307737)]),
                BehavePlanCount = Convert.ToInt32(row[ExecutionGuard.aup(249307715)]),
                CreatedWindowsStartCount = Convert.ToInt32(row[ExecutionGuard.aup(249307691)]),
                IsOpenAutoClean = Convert.ToInt32(row[ExecutionGuard.aup(249307657)]) != 0,
                CleanRetainMaxCount = Convert.ToInt32(row[ExecutionGuard.aup(249307888)]),
                IsDeleted = Convert.ToInt32(row[ExecutionGuard.aup(249309035)]) != 0
            };
        }

        /// <summary>
        /// 根据任务ID查询执行计划
        /// </summary>
        /// <param name="taskId">任务ID</param>
        /// <returns>执行计划</returns>
        public async Task<TaskExecutePlanInfo> GetTaskExecutePlanByTaskIdAsync(long taskId)
        {
            ThrowIfDisposed();
            var param = new Dictionary<string, object>
            {
                [ExecutionGuard.aup(249316800)] = taskId,
                [LanguageManager.Translate(ExecutionGuard.aup(249316786))] = 0
            };
            DataTable dt = await _dbManager.ExecuteQueryAsync(ExecutionGuard.aup(249318372), param);
            // Only the first row is mapped and any further rows are ignored. The result is null
            // when nothing matches, so callers must check for null.
            return dt.Rows.Count > 0 ? MapToTaskExecutePlan(dt.Rows[0]) : null;
        }

        /// <summary>
        /// 创建或更新执行计划
        /// </summary>
        /// <param name="planInfo">执行计划</param>
        /// <returns>新计划的ID（-1 失败）</returns>
        public async Task<long> CreateOrUpdateTaskExecutePlanAsync(TaskExecutePlanInfo planInfo)
        {
            ThrowIfDisposed();
            // 先查询是否存在
            var existingPlan = await GetTaskExecutePlanByTaskIdAsync(planInfo.TaskId);
            if (existingPlan == null)
            {
                // 插入
                var param = new Dictionary<string, object>
                {
                    [ExecutionGuard.aup(249317720)] = planInfo.TaskId,
                    [ExecutionGuard.aup(249317698)] = planInfo.PlanType,
                    [ExecutionGuard.aup(249317664)] = planInfo.CreateTime,
                    [ExecutionGuard.aup(249305297)] = planInfo.TimedPlanTime,
                    [ExecutionGuard.aup(249305288)] = planInfo.TimedTimeType,
                    [ExecutionGuard.aup(249313677)] = planInfo.BehavePlanCount,
                    [ExecutionGuard.aup(249313654)] = planInfo.CreatedWindowsStartCount,
                    [ExecutionGuard.aup(249317580)] = planInfo.IsOpenAutoClean,
                    [ExecutionGuard.aup(249317559)] = planInfo.CleanRetainMaxCount,
                    [ExecutionGuard.aup(249317528)] = planInfo.IsDeleted,
                };
                // The insert result is returned as-is. Only the update branch maps failure to -1.
                return await _dbManager.InsertAsync(ExecutionGuard.aup(249323990), param);
            }
            else
            {
                // The stored Id and IsDeleted overwrite the caller's values on this object, so the
                // update targets the existing row and this path can never change the deleted flag.
                // The caller's planInfo is changed as a side effect.
                planInfo.Id = existingPlan.Id;
                planInfo.IsDeleted = existingPlan.IsDeleted;

                bool updateResult = await UpdateTaskExecutePlanAsync(planInfo);
                // -1 means the update matched no row. The existing Id is returned even when no
                // column value actually changed.
                return updateResult ? planInfo.Id : -1;
            }
            
            
        }

        /// <summary>
        /// 更新执行计划
        /// </summary>
        /// <param name="planInfo">执行计划</param>
        /// <returns>更新成功返回true</returns>
        public async Task<bool> UpdateTaskExecutePlanAsync(TaskExecutePlanInfo planInfo)
        {
            ThrowIfDisposed();
            string sql = ExecutionGuard.aup(248883733);
            var param = new Dictionary<string, object>
            {
                [LanguageManager.Translate(ExecutionGuard.aup(249317875))] = planInfo.TaskId,
                [LanguageManager.Translate(ExecutionGuard.aup(249317851))] = planInfo.PlanType,
                [ExecutionGuard.aup(249305297)] = planInfo.TimedPlanTime,
                [ExecutionGuard.aup(249305288)] = planInfo.TimedTimeType,
                [ExecutionGuard.aup(249317473)] = planInfo.BehavePlanCount,
                [ExecutionGuard.aup(249317450)] = planInfo.CreatedWindowsStartCount,
                [ExecutionGuard.aup(249317420)] = planInfo.IsOpenAutoClean,
                [ExecutionGuard.aup(249317399)] = planInfo.CleanRetainMaxCount,
                [ExecutionGuard.aup(249317528)] = planInfo.IsDeleted,
                [ExecutionGuard.aup(249317867)] = planInfo.Id
            };
            int result = await _dbManager.ExecuteAsync(sql, param);
            return result > 0;
        }

        /// <summary>
        /// 软删除：将执行计划 IsDeleted 标记为 true
        /// </summary>
        /// <param name="id">计划主键ID</param>
        /// <returns>更新成功返回true</returns>
        public async Task<bool> SoftDeleteTaskExecutePlanAsync(long id)
        {
            ThrowIfDisposed();
            string sql = ExecutionGuard.aup(248873477);
            var param = new Dictionary<string, object> { ["@d"] = id };
            int result = await _dbManager.ExecuteAsync(sql, param);
            return result > 0;
        }

        /// <summary>
        /// 软删除：根据 taskId 将执行计划 IsDeleted 标记为 true
        /// </summary>
        /// <param name="taskId">计划主键ID</param>
        /// <returns>更新成功返回true</returns>
        public async Task<bool> SoftDeleteTaskExecutePlanByTaskIdAsync(long taskId)
        {
            ThrowIfDisposed();
            string sql = ExecutionGuard.aup(248825333);
            var param = new Dictionary<string, object> { ["@s"] = taskId };
            int result = await _dbManager.ExecuteAsync(sql, param);
            return result > 0;
        }

        /// <summary>
        /// 查询所有未删除的执行计划（IsDeleted = 0）
        /// </summary>
        /// <returns>执行计划</returns>
        public async Task<List<TaskExecutePlanInfo>> GetAllTaskExecutePlansAsync()
        {
            ThrowIfDisposed();
            var param = new Dictionary<string, object>
            {
                [ExecutionGuard.aup(249315411)] = 0
            };

            DataTable dt = await _dbManager.ExecuteQueryAsync(ExecutionGuard.aup(248867358), param);
            List<TaskExecutePlanInfo> plans = new List<TaskExecutePlanInfo>();
            foreach(DataRow row in dt.Rows)
            {
                plans.Add(MapToTaskExecutePlan(row));
            }
            return plans;
        }

        /// <summary>
        /// 硬删除：根据主键ID，完全删除执行计划（物理删除数据库记录）
        /// ⚠️ 不可逆操作，请确保业务需求允许物理删除！
        /// </summary>
        /// <param name="id">执行计划主键ID</param>
        /// <returns>删除成功返回 true</returns>
        public async Task<bool> HardDeleteTaskExecutePlanAsync(long id)
        {
            ThrowIfDisposed();
            string sql = ExecutionGuard.aup(248881281);
            var param = new Dictionary<string, object> { [ExecutionGuard.aup(249314402)] = id };
            int result = await _dbManager.ExecuteAsync(sql, param);
            return result > 0;
        }

        #endregion

        #region 自动清理目录表操作

        /// <summary>
        /// 映射 DataRow 到 AutoClearPathInfo
        /// </summary>
        private AutoClearPathInfo MapToAutoClearPathInfo(DataRow row)
        {
            return new AutoClearPathInfo
            {
                Id = Convert.ToInt64(row[ExecutionGuard.aup(249304959)]),
                TaskId = Convert.ToInt64(row[ExecutionGuard.aup(249308852)]),
                Deleted_Dir_Path = row[ExecutionGuard.aup(249308838)].ToString(),
                Clear_States = Convert.ToInt32(row[ExecutionGuard.aup(249308815)]),
                Clear_Type = Convert.ToInt32(row[ExecutionGuard.aup(249309052)]),
                IsDeleted = Convert.ToInt32(row[ExecutionGuard.aup(249309035)])
            };
        }

        /// <summary>
        /// 创建目录自动清理信息
        /// </summary>
        /// <param name="autoClearPathInfo">自动清理实体,实例化时属性Clear_States需要手动赋值</param>
        /// <returns>新创建清理信息的ID</returns>
        public async Task<long> CreateAutoClearPathInfoAsync(AutoClearPathInfo autoClearPathInfo)
        {
            // Clear_States is written as the caller set it; nothing here fills in a default.
            ThrowIfDisposed();
            string sql = ExecutionGuard.aup(248881258);
            var param = new Dictionary<string, object>
            {
                [ExecutionGuard.aup(249316777)] = autoClearPathInfo.TaskId,
                [ExecutionGuard.aup(249316760)] = autoClearPathInfo.Deleted_Dir_Path,
                [ExecutionGuard.aup(249305375)] = autoClearPathInfo.Clear_States,
                [ExecutionGuard.aup(249305299)] = autoClearPathInfo.Clear_Type,
                [ExecutionGuard.aup(249317528)] = autoClearPathInfo.IsDeleted
            };
            return await _dbManager.InsertAsync(ExecutionGuard.aup(248881236), param);
        }

        /// <summary>
        /// 查询所有未删除的目录自动清理信息(用来查询清理记录的)
        /// </summary>
        /// <returns>所有自动清理信息的集合</returns>
        public async Task<List<AutoClearPathInfo>> GetAutoClearPathInfoAsync()
        {
            ThrowIfDisposed();
            string sql = ExecutionGuard.aup(248871164);
            var param = new Dictionary<string, object>
            {
                [ExecutionGuard.aup(249316092)] = 0
            };
            DataTable dt = await _dbManager.ExecuteQueryAsync(sql, param);

            var list = new List<AutoClearPathInfo>();
            foreach (DataRow row in dt.Rows)
            {
                list.Add(MapToAutoClearPathInfo(row));
            }
            return list;
        }

        /// <summary>
        /// 查询清理状态为：清理失败、用户取消清理，两种情况下的未删除的自动清理信息，
        /// 用来自动清理模块定期把这些清理失败或者清理被取消的自动清理任务进行重试清理！
        /// </summary>
        /// <returns>所有自动清理信息的集合</returns>
        public async Task<List<AutoClearPathInfo>> GetAutoClearPathErrorInfoAsync()
        {
            ThrowIfDisposed();
            string sql = ExecutionGuard.aup(248880991);
            var param = new Dictionary<string, object>
            {
                [ExecutionGuard.aup(249314088)] = 0,
            };
            DataTable dt = await _dbManager.ExecuteQueryAsync(sql, param);

            var list = new List<AutoClearPathInfo>();
            foreach (DataRow row in dt.Rows)
            {
                list.Add(MapToAutoClearPathInfo(row));
            }
            return list;
        }

        /// <summary>
        /// 根据主键id查询需要清理的目录自动清理任务信息
        /// </summary>
        /// <param name="id">目录自动清理任务主键ID</param>       
        /// <returns>目录自动清理任务实体</returns>
        public async Task<AutoClearPathInfo> GetAutoClearPathErrorInfoByIdAsync(long id)
        {
            ThrowIfDisposed();
            string sql = ExecutionGuard.aup(248871176);
            var param = new Dictionary<string, object>
            {
                [ExecutionGuard.aup(249316068)] = id,
                [LanguageManager.Translate(ExecutionGuard.aup(249316047))] = 0,
            };
            DataTable dt = await _dbManager.ExecuteQueryAsync(sql, param);
            // Null when no row matches; otherwise only the first row is used.
            return dt.Rows.Count > 0 ? MapToAutoClearPathInfo(dt.Rows[0]) : null;
        }

        /// <summary>
        /// 根据主键id更新目录自动清理任务的清理成功数据
        /// </summary>
        /// <param name="id">目录自动清理任务主键ID</param>
        /// <returns>删除成功返回true</returns>
        public async Task<bool> UpdateAutoClearSuccessDataAsync(long id)
        {
            ThrowIfDisposed();
            string sql = ExecutionGuard.aup(248823317);
            var param = new Dictionary<string, object> { [ExecutionGuard.aup(249316043)] = id };
            int result = await _dbManager.ExecuteAsync(sql, param);
            return result > 0;
        }

        /// <summary>
        /// 根据主键id更新目录自动清理任务的清理类型,当清理差异为0时，需要变更清理类型
        /// </summary>
        /// <param name="id">目录自动清理任务主键ID</param>
        /// <returns>删除成功返回true</returns>
        public async Task<bool> UpdateAutoClearTypeDataAsync(long id)
        {
            ThrowIfDisposed();
            string sql = ExecutionGuard.aup(248826330);
            var param = new Dictionary<string, object> { ["@d"] = id };
            int result = await _dbManager.ExecuteAsync(sql, param);
            return result > 0;
        }

        #endregion

        #region 批量插入任务总结

#if false // Repeat of CreateBackupTaskAsync in BackupDataAccessHelper.cs; this one takes its table and column names from the string table.
        /// <summary>
        /// 创建备份任务总体情况
        /// </summary>
        /// <param name="task">备份任务</param>
        /// <returns>新创建任务的ID</returns>
        public async Task<long> CreateBackupTaskAsync(BackupTask task)
        {
            ThrowIfDisposed();

            var param = new Dictionary<string, object>
            {
                [LanguageManager.Translate(ExecutionGuard.aup(249318835))] = task.TaskName,
                [ExecutionGuard.aup(249315744)] = (int)task.TaskType,
                [ExecutionGuard.aup(249315726)] = task.TaskStatus,
                [ExecutionGuard.aup(249315704)] = task.FileSavePath,
                [ExecutionGuard.aup(249303945)] = task.LastSuccessTime,
                [ExecutionGuard.aup(249303921)] = task.CreateTime,
                [ExecutionGuard.aup(249316109)] = task.BackupDiskPartData,
                [ExecutionGuard.aup(249305275)] = task.IsDeleted
            };

            return await _dbManager.InsertAsync(ExecutionGuard.aup(248828894), param);
        }
#endif

        #endregion

        #region 通用方法
        /// <summary>
        /// 自动生成任务名称（无需指定前缀）
        /// </summary>
        /// <param name="taskType">备份类型</param>
        /// <returns>格式："电脑备份_{最大ID+1}"（无记录则"电脑备份_1"），异常时返回"{默认前缀}_{时间}"</returns>
        public string GenerateDefaultTaskName(BackupType taskType, string prefix = null)
        {
            // This check sits outside the try, so its exception reaches the caller instead of
            // being turned into the fallback name.
            ThrowIfDisposed();
            try
            {
                // 1. 快速获取最大ID（根据任务类型）
                long maxId = 0;
                // Any other BackupType value leaves maxId at 0 and goes down the no-records
                // branch.
                switch (taskType)
                {
                    case BackupType.System:
                        // The call blocks on the async query. Any failure arrives wrapped in
                        // AggregateException and is caught below, so a database error produces the
                        // timestamp name instead of an exception.
                        maxId = GetMaxSystemTaskIdAsync().Result;
                        break;
                    case BackupType.Files:
                        maxId = GetMaxFileTaskIdAsync().Result;
                        break;
                    case BackupType.Disk:
                        maxId = GetMaxDiskTaskIdAsync().Result;
                        break;
                }

                // 2. 获取统一前缀（优先用调用方传入的前缀）
                bool usePrefix = !string.IsNullOrEmpty(prefix);
                string unifiedPrefix = usePrefix ? prefix : GetTaskTypePrefix(taskType);

                // A maxId of 0 is read as "no tasks of this type yet". The lookup returning 0 for
                // any other reason gives the same name.
                if (maxId == 0)
                    // 3. 生成无记录默认名称（格式："前缀_1"或"前缀"）
                    return usePrefix ? unifiedPrefix : unifiedPrefix +  ExecutionGuard.aup(249311326) ;
                // 3. 生成最终编号（格式："前缀_{最大ID}"）
                return usePrefix ? unifiedPrefix : $"{unifiedPrefix}_{maxId}";
            }
            catch (Exception)
            {
                // 4. 异常回退（显式合并表达式避免歧义）
                string defaultPrefix = (prefix ?? GetTaskTypePrefix(taskType));
                // Local time to the second, so two failures in the same second return the same
                // name.
                return $"{defaultPrefix}_{DateTime.Now:yyyyMMdd_HHmmss}";
            }
        }

        /// <summary>
        /// 生成备份文档默认名（简化签名 + 统一成功文档前缀）
        /// </summary>
        /// <param name="taskName">成功前缀：优先取此参数（空则用"备份任务"）</param>
        /// <param name="prefix">自定义统一前缀（优先级高于taskName）</param>
        /// <returns>格式：有记录→抽象的任务名备份文档_{ID}；无记录→抽象的任务名备份文档</returns>
        public string GenerateDefaultSuccessDocumentName(string taskName = null, string prefix = null)
        {
            ThrowIfDisposed();
            try
            {
                // 1. 获取文档最大ID（不变）
                long maxId = GetMaxSuccessDocumentIdAsync().Result;

                // 2. 成功前缀优先级：prefix > taskName > 默认"备份任务"
                string unifiedPrefix = prefix ?? (string.IsNullOrEmpty(taskName) 
                    ? ExecutionGuard.aup(249311288)
                    : taskName);

                // 3. 无记录：用统一前缀生成
                if (maxId == 0)
                    return $"{unifiedPrefix}{ExecutionGuard.aup(249311275)}";

                // 4. 有记录：拼接前缀+ID
                return $"{unifiedPrefix}备份文档_{maxId}";
            }
            catch (Exception)
            {
                string defaultPrefix = prefix ?? (string.IsNullOrEmpty(taskName) 
                    ? ExecutionGuard.aup(249311288)
                    : taskName);
                // Same prefix rule as above, with a timestamp to the second in place of the ID.
                return $"{defaultPrefix}备份文档_{DateTime.Now:yyyyMMdd_HHmmss}";
            }
        }

        #endregion

        #region 统一辅助方法（私有）

        /// <summary>
        /// 获取备份类型对应的统一前缀（只在当前类维护）
        /// </summary>
        private string GetTaskTypePrefix(BackupType taskType)
        {
            switch (taskType)
            {
                case BackupType.System:
                    return LanguageManager.Translate(ExecutionGuard.aup(249311455));
                case BackupType.Files:
                    return ExecutionGuard.aup(249311431);
                case BackupType.Disk:
                    return LanguageManager.Translate(ExecutionGuard.aup(249311414));
                default:
                    // Any BackupType outside the three cases above gets this default prefix.
                    return ExecutionGuard.aup(249311288);
            }
        }
        #endregion

        #region 任务完成信息表操作

        /// <summary>
        /// 【核心】根据任务ID查询完整完成信息（整合操作人+执行计划，名称复用taskInfo）
        /// </summary>
        /// <param name="taskId">任务ID</param>
        /// <returns>完整任务完成信息</returns>
        public async Task<TaskCompleteInfo> GetCompleteTaskInfoAsync(long taskId)
        {
            ThrowIfDisposed();

            // The task, its success documents, the info row of its type and its plan are read one
            // after the other, not in parallel. TaskPlanInfo is null when the task has no plan row.
            var taskInfo = await GetBackupTaskByIdAsync(taskId);
            var completeInfo = new TaskCompleteInfo
            {
                Task = taskInfo,
                SuccessDocuments = await GetSuccessDocumentsByTaskIdAsync(taskId),
                SystemTaskInfo = taskInfo?.TaskType == BackupType.System ? await GetSystemTaskInfoAsync(taskId) : null,
                FileTaskInfo = taskInfo?.TaskType == BackupType.Files ? await GetFileTaskInfoAsync(taskId) : null,
                DiskTaskInfo = taskInfo?.TaskType == BackupType.Disk ? await GetDiskTaskInfoAsync(taskId) : null,
                TaskPlanInfo =await GetTaskExecutePlanByTaskIdAsync(taskId),
            };
            // 名称拼接抽取为当前类的公有方法，对外开放
            completeInfo.LastBackupTaskName = BuildTaskNameForCompleteInfo(completeInfo);
            
            return completeInfo;
        }

        /// <summary>
        /// 批量更新任务状态（如：批量启用/禁用任务）
        /// </summary>
        /// <param name="taskIds">任务ID集合</param>
        /// <param name="newStatus">新状态</param>
        /// <returns>是否更新成功</returns>
        public async Task<bool> BatchUpdateTaskStatusAsync(List<long> taskIds, int newStatus)
        {
            ThrowIfDisposed();

            // A null or empty list returns false without a database call, the same result as an
            // update that matched no rows.
            if (taskIds == null || taskIds.Count == 0)
                return false;

            // 用字符串拼接构建 IN 子句参数
            string taskIdsStr = string.Join(ExecutionGuard.aup(249321421), taskIds);
            // Besides setting the status, this statement resets IsDeleted to 0 for every listed
            // id, so soft-deleted tasks in the list come back as not deleted.
            string sql = $"UPDATE task SET task_status = @s, IsDeleted = 0 WHERE id IN ({taskIdsStr});";

            var param = new Dictionary<string, object>
            {
                [ExecutionGuard.aup(249315622)] = newStatus
            };

            int result = await _dbManager.ExecuteAsync(sql, param);
            // True when at least one row changed, not when every id matched. Ids with no matching
            // row are ignored silently.
            return result > 0;
        }

        /// <summary>
        /// 统计各状态任务数量（用于首页概览）
        /// </summary>
        /// <returns>任务统计信息</returns>
        public async Task<TaskStatistics> GetTaskStatisticsAsync()
        {
            ThrowIfDisposed();

            string sql = ExecutionGuard.aup(248878468);

            DataTable dt = await _dbManager.ExecuteQueryAsync(sql);

            var stats = new TaskStatistics();

            // With no result row, all counts keep the defaults of a new TaskStatistics.
            if (dt.Rows.Count > 0)
            {
                stats.TotalTasks = Convert.ToInt32(dt.Rows[0][LanguageManager.Translate(ExecutionGuard.aup(249322156))]);
                stats.EnabledTasks = Convert.ToInt32(dt.Rows[0][ExecutionGuard.aup(249322137)]);
                stats.DisabledTasks = Convert.ToInt32(dt.Rows[0][ExecutionGuard.aup(249322785)]);
            }

            return stats;
        }



        #endregion

        #region 资源释放

        /// <summary>
        /// 释放资源
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// 释放资源（仅标记为已释放）
        /// </summary>
        private void Dispose(bool disposing)
        {
            // Disposing only sets the flag; no connection or other resource is released here. A
            // second Dispose does nothing.
            if (!_disposed && disposing)
            {
                _disposed = true;
            }
        }

        /// <summary>
        /// 是否已释放
        /// </summary>
        public bool IsDisposed => _disposed;

        #endregion
    }
}
