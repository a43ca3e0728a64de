using System;
using System.Data.SQLite;
using System.Threading.Tasks;

namespace WindowsBackUp.Manager
{
    /// <summary>
    /// Members that the other parts of BackupDataAccessHelper call but that no part declares.
    /// </summary>
    public sealed partial class BackupDataAccessHelper : IDisposable
    {
        /// <summary>
        /// 在一个事务中执行操作，回调返回true时提交
        /// </summary>
        private Task<bool> RunTransactionAsync(Func<SQLiteConnection, SQLiteTransaction, Task<bool>> transactionAction)
        {
            return _dbManager.ExecuteTransactionAsync(transactionAction);
        }

        /// <summary>
        /// 记录数据访问错误
        /// </summary>
        private void WriteLogMessage(string fileName, string methodName, string message)
        {
            NLog.LogManager.GetCurrentClassLogger().Error($"{fileName} {methodName}: {message}");
        }

        /// <summary>
        /// 任务完成信息的任务名称
        /// </summary>
        public string BuildTaskNameForCompleteInfo(TaskCompleteInfo completeInfo)
        {
            return completeInfo?.Task?.TaskName;
        }

        /// <summary>
        /// 在事务中删除一个计划任务的关联记录
        /// </summary>
        private sealed class DeleteRelatedRecordsContext
        {
            public BackupDataAccessHelper Owner { get; set; }

            public long TaskId { get; set; }

            public async Task<bool> DeleteRelatedRecordsAsync(SQLiteConnection connection, SQLiteTransaction transaction)
            {
                await Owner.DeleteTaskRecordsAsync(connection, transaction, TaskId);
                return true;
            }
        }
    }
}
