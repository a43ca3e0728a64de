using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Linq;
using System.Threading.Tasks;
using ObvoTia.Managers;
using ObvoTia.Models;

namespace ObvoTia.Helpers
{
    /// <summary>
    /// Singleton over SqliteServiceDataAccessManager.Instance holding the SQL for the
    /// task_execute_plan and auto_clear_pathinfo tables.
    /// </summary>
    public class BackupDataAccessHelper
    {
        private static readonly Lazy<BackupDataAccessHelper> _instance =
            new Lazy<BackupDataAccessHelper>(() => new BackupDataAccessHelper());

        private readonly SqliteServiceDataAccessManager _dbManager;

        public static BackupDataAccessHelper Instance => _instance.Value;

        private BackupDataAccessHelper()
        {
            _dbManager = SqliteServiceDataAccessManager.Instance;
        }
        public bool CheckBackUpTaskDBExists()
        {
            return _dbManager.CheckBackUpTaskDBExists();
        }
        /// <summary>
        /// Convert throws on a NULL in any of these columns. Both flags read nonzero as true, as
        /// the client writes them, and the update methods write IsDeleted true back as 1.
        /// </summary>
        private TaskExecutePlanInfo MapToTaskExecutePlan(DataRow row)
        {
            return new TaskExecutePlanInfo
            {
                Id = Convert.ToInt64(row["id"]),
                TaskId = Convert.ToInt64(row["task_id"]),
                PlanType = Convert.ToInt32(row["plan_type"]),
                CreateTime = Convert.ToInt64(row["create_time"]),
                TimedPlanTime = Convert.ToInt64(row["timed_plan_time"]),
                TimedTimeType = Convert.ToInt32(row["timed_time_type"]),
                BehavePlanCount = Convert.ToInt32(row["behave_plan_count"]),
                CreatedWindowsStartCount = Convert.ToInt32(row["created_windows_start_count"]),
                IsOpenAutoClean = Convert.ToInt32(row["is_open_auto_clean"]) != 0,
                CleanRetainMaxCount = Convert.ToInt32(row["clean_retain_max_count"]),
                IsDeleted = Convert.ToInt32(row["is_deleted"]) != 0
            };
        }

        /// <summary>
        /// Non-deleted plans whose plan_type is not 0, newest create_time first.
        /// </summary>
        public async Task<List<TaskExecutePlanInfo>> GetPlanTasksAsync()
        {
            int planEnumItem = 0;
            var sql = $"SELECT * FROM task_execute_plan WHERE plan_type != @planType AND is_deleted = 0 ORDER BY create_time DESC";
            var parameters = new[] { new SQLiteParameter("@planType", planEnumItem) };
            var dataTable = await _dbManager.ExecuteQueryAsync(sql, parameters);

            return dataTable.Rows.Cast<DataRow>()
                          .Select(MapToTaskExecutePlan)
                          .ToList();
        }

        /// <summary>
        /// One transaction for all plans: an exception undoes every update, while an id matching no
        /// row still counts as success.
        /// </summary>
        public async Task<bool> UpdatePlanTasksBatchAsync(List<TaskExecutePlanInfo> plans)
        {
            if (plans == null || plans.Count == 0) return true;
            var batchParameters = new List<Tuple<string, SQLiteParameter[]>>();

            foreach (var plan in plans)
            {
                // @task_id is added below but not referenced in this statement.
                var sql = "UPDATE task_execute_plan SET plan_type = @plan_type, timed_plan_time = @timed_plan_time, timed_time_type = @timed_time_type, created_windows_start_count = @created_windows_start_count, is_deleted = @is_deleted WHERE id = @id";
                var parameters = new[]
              {
                new SQLiteParameter("@task_id", plan.TaskId),
                new SQLiteParameter("@plan_type", plan.PlanType),
                new SQLiteParameter("@timed_plan_time", plan.TimedPlanTime),
                new SQLiteParameter("@timed_time_type", plan.TimedTimeType),
                new SQLiteParameter("@created_windows_start_count", plan.CreatedWindowsStartCount),
                new SQLiteParameter("@is_deleted", plan.IsDeleted ? 1 : 0),
                new SQLiteParameter("@id", plan.Id)
              };

                batchParameters.Add(Tuple.Create(sql, parameters));
            }
            return await _dbManager.ExecuteBatchAsync(batchParameters);
        }
        /// <summary>
        /// Each update commits alone. Returns false if any id matched no row, but the remaining
        /// updates still run.
        /// </summary>
        public async Task<bool> UpdatePlanTasksBatchSingleConnectionAsync(List<TaskExecutePlanInfo> plans)
        {
            if (plans == null || plans.Count == 0) return true;
            var batchParameters = new List<Tuple<string, SQLiteParameter[]>>();

            foreach (var plan in plans)
            {
                var sql = "UPDATE task_execute_plan SET plan_type = @plan_type, timed_plan_time = @timed_plan_time, timed_time_type = @timed_time_type, created_windows_start_count = @created_windows_start_count, is_deleted = @is_deleted WHERE id = @id";
                var parameters = new[]
              {
                new SQLiteParameter("@task_id", plan.TaskId),
                new SQLiteParameter("@plan_type", plan.PlanType),
                new SQLiteParameter("@timed_plan_time", plan.TimedPlanTime),
                new SQLiteParameter("@timed_time_type", plan.TimedTimeType),
                new SQLiteParameter("@created_windows_start_count", plan.CreatedWindowsStartCount),
                new SQLiteParameter("@is_deleted", plan.IsDeleted ? 1 : 0),
                new SQLiteParameter("@id", plan.Id)
              };

                batchParameters.Add(Tuple.Create(sql, parameters));
            }
            return await _dbManager.ExecuteBatchSingleConnectionAsync(batchParameters);
        }
        /// <summary>
        /// A NULL deleted_dir_path becomes "", since DBNull converts to an empty string. is_deleted
        /// is kept as the raw integer here.
        /// </summary>
        private AutoClearPathInfo MapToAutoClearPathInfo(DataRow row)
        {
            return new AutoClearPathInfo
            {
                Id = Convert.ToInt64(row["id"]),
                TaskId = Convert.ToInt64(row["task_id"]),
                Deleted_Dir_Path = row["deleted_dir_path"].ToString(),
                Clear_States = Convert.ToInt32(row["clear_states"]),
                Clear_Type = Convert.ToInt32(row["clear_type"]),
                IsDeleted = Convert.ToInt32(row["is_deleted"])
            };
        }

        /// <summary>
        /// Only rows not deleted whose clear_states and clear_type are both 0.
        /// </summary>
        public async Task<List<AutoClearPathInfo>> GetAutoClearPathInfoAsync()
        {
            int clear_states = 0;
            int clear_type = 0;
            var sql = $"SELECT * FROM auto_clear_pathinfo WHERE clear_states = @clearStates AND clear_type = @clearType AND is_deleted = 0";
            var parameters = new[] { new SQLiteParameter("@clearStates", clear_states), new SQLiteParameter("@clearType", clear_type) };
            var dataTable = await _dbManager.ExecuteQueryAsync(sql, parameters);

            return dataTable.Rows.Cast<DataRow>()
                          .Select(MapToAutoClearPathInfo)
                          .ToList();
        }

        /// <summary>
        /// Setting both columns to 1 drops the row from GetAutoClearPathInfoAsync. Returns false
        /// when no row has this id.
        /// </summary>
        public async Task<bool> UpdateAutoClearSuccessDataAsync(long id)
        {
            var updateData = new Dictionary<string, object>
            {
                { "is_deleted", 1 },
                { "clear_states", 1 },
            };

            var sqlResult = await _dbManager.UpdateAsync(
                   tableName: "auto_clear_pathinfo",
                   columnValues: updateData,
                   whereCondition: "id = @id",
                   new SQLiteParameter("@id", id)
               );
            return sqlResult > 0;
        }

    }
}
