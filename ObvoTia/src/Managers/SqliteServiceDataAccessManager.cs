using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using ObvoTia.Helpers;

namespace ObvoTia.Managers
{
    /// <summary>
    /// Process-wide singleton over one SQLite file. Every data method opens and disposes its own
    /// connection, so no connection or transaction is shared between calls.
    /// </summary>
    public class SqliteServiceDataAccessManager : IDisposable
    {
        private static readonly Lazy<SqliteServiceDataAccessManager> _instance =
            new Lazy<SqliteServiceDataAccessManager>(() => new SqliteServiceDataAccessManager());

        private const string DefaultDbPath = "backup.db";
        private readonly string _connectionString;
        private readonly string _dbPath;
        private readonly string _dirPath;
        private bool _disposed = false;
        private bool _initialized = false;
        private readonly object _initLock = new object();

        public static SqliteServiceDataAccessManager Instance => _instance.Value;

        public string ConnectionString => _connectionString;

        private SqliteServiceDataAccessManager()
        {
            // The database sits in "Configures" under the parent of the assembly's folder. For an
            // exe at C:\App\bin\svc.exe the file is C:\App\Configures\backup.db.
            _dirPath = Path.Combine(
                System.IO.Path.GetDirectoryName(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location)),
                "Configures");
            _dbPath = Path.Combine(_dirPath, DefaultDbPath);

            _connectionString = $"Data Source={_dbPath};" +
                              "Version=3;" +
                              "Journal Mode=WAL;" +
                              "Synchronous=NORMAL;" +
                              "Cache Size=10000;" +
                              "Page Size=4096;" +
                              "Temp Store=MEMORY;" +
                              "WAL AutoCheckpoint=1000;" +
                              "Busy Timeout=30000;" +
                              "Max Page Count=2147483647;" +
                              "Legacy File Format=0;" +
                              "Locking Mode=NORMAL;" +
                              "Auto Vacuum=NONE;" +
                              "Incremental Vacuum=0;" +
                              "Foreign Keys=OFF;" +
                              "Recursive Triggers=OFF;" +
                              "Checkpoint Fullfsync=OFF;" +
                              "WAL Checkpoint=TRUNCATE;";

            // If the file is missing, initialization is skipped without marking it done, and every
            // later data call tries again.
            EnsureInitialized();
        }
        public bool CheckBackUpTaskDBExists()
        {
            if (File.Exists(_dbPath))
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Double-checked lock. The outer test avoids locking after success, and the inner one
        /// stops two threads from both running InitializeDatabase.
        /// </summary>
        private void EnsureInitialized()
        {
            if (_initialized) return;

            lock (_initLock)
            {
                if (_initialized) return;
                InitializeDatabase();
            }
        }

        /// <summary>
        /// Failures are only logged and leave _initialized false, so callers carry on and the next
        /// call retries.
        /// </summary>
        private void InitializeDatabase()
        {
            try
            {
                if (!File.Exists(_dbPath)) return;

                using (var connection = new SQLiteConnection(_connectionString))
                {
                    connection.Open();
                    ExecutePragmaCommand(connection, "PRAGMA journal_mode=WAL;");
                    SetupPerformanceOptimizations(connection);
                    _initialized = true;
                }
            }
            catch (Exception ex)
            {
                LoggerHelper.Info($"数据库初始化失败: {ex.Message}");
            }
        }

        private void ExecutePragmaCommand(SQLiteConnection connection, string pragma)
        {
            using (var cmd = new SQLiteCommand(pragma, connection))
            {
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// cache_size 10000 counts pages, not bytes: with 4096-byte pages that is about 40 MB.
        /// mmap_size 268435456 bytes is 256 MiB.
        /// </summary>
        private void SetupPerformanceOptimizations(SQLiteConnection connection)
        {
            // 高性能优化PRAGMA序列
            string[] performancePragmas =
            {
                "PRAGMA synchronous = NORMAL;",        // 同步模式
                "PRAGMA cache_size = 10000;",          // 内存缓存
                "PRAGMA temp_store = MEMORY;",         // 临时表存储
                "PRAGMA mmap_size = 268435456;",        //优化大数据读取
                "PRAGMA optimize;"                      //优化查询
            };

            foreach (var pragma in performancePragmas)
            {
                ExecutePragmaCommand(connection, pragma);
            }
        }

        public async Task<int> ExecuteNonQueryAsync(string sql, params SQLiteParameter[] parameters)
        {
            EnsureInitialized();

            using (var connection = new SQLiteConnection(_connectionString))
            {
                await connection.OpenAsync();
                using (var command = new SQLiteCommand(sql, connection))
                {
                    // A null or empty parameter array adds nothing.
                    if (parameters?.Length > 0)
                        command.Parameters.AddRange(parameters);

                    return await command.ExecuteNonQueryAsync();
                }
            }
        }

        public async Task<object> ExecuteScalarAsync(string sql, params SQLiteParameter[] parameters)
        {
            EnsureInitialized();

            using (var connection = new SQLiteConnection(_connectionString))
            {
                await connection.OpenAsync();
                using (var command = new SQLiteCommand(sql, connection))
                {
                    if (parameters?.Length > 0)
                        command.Parameters.AddRange(parameters);

                    return await command.ExecuteScalarAsync();
                }
            }
        }

        /// <summary>
        /// The whole result is loaded into the DataTable before the connection closes, so callers
        /// read rows after disposal.
        /// </summary>
        public async Task<DataTable> ExecuteQueryAsync(string sql, params SQLiteParameter[] parameters)
        {
            EnsureInitialized();

            using (var connection = new SQLiteConnection(_connectionString))
            {
                await connection.OpenAsync();
                using (var command = new SQLiteCommand(sql, connection))
                {
                    if (parameters != null && parameters.Length > 0)
                        command.Parameters.AddRange(parameters);

                    using (var adapter = new SQLiteDataAdapter(command))
                    {
                        var dataTable = new DataTable();
                        adapter.Fill(dataTable);
                        return dataTable;
                    }
                }
            }
        }

        /// <summary>
        /// readerAction runs once per row while the reader is open and must not keep the reader
        /// after it returns. CloseConnection closes the connection when the reader is disposed.
        /// </summary>
        public async Task ExecuteReaderAsync(string sql, Func<System.Data.Common.DbDataReader, Task> readerAction,
            params SQLiteParameter[] parameters)
        {
            EnsureInitialized();

            using (var connection = new SQLiteConnection(_connectionString))
            {
                await connection.OpenAsync();
                using (var command = new SQLiteCommand(sql, connection))
                {
                    if (parameters?.Length > 0)
                        command.Parameters.AddRange(parameters);

                    using (var reader = await command.ExecuteReaderAsync(System.Data.CommandBehavior.CloseConnection)
                        .ConfigureAwait(false))
                    {
                        while (await reader.ReadAsync().ConfigureAwait(false))
                        {
                            await readerAction(reader).ConfigureAwait(false);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Commits only when the callback returns true. False rolls back and returns false, and an
        /// exception rolls back and is rethrown. Commands made inside the callback must be given
        /// the transaction.
        /// </summary>
        public async Task<bool> ExecuteTransactionAsync(Func<SQLiteConnection, SQLiteTransaction, Task<bool>> transactionAction)
        {
            EnsureInitialized();

            using (var connection = new SQLiteConnection(_connectionString))
            {
                await connection.OpenAsync();
                using (var transaction = connection.BeginTransaction())
                {
                    try
                    {
                        var result = await transactionAction(connection, transaction);
                        if (result)
                        {
                            transaction.Commit();
                            return true;
                        }
                        else
                        {
                            transaction.Rollback();
                            return false;
                        }
                    }
                    catch
                    {
                        transaction.Rollback();
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// No transaction here: each statement commits on its own, so an exception stops the loop
        /// and keeps earlier writes. A statement affecting zero rows sets the result false, but the
        /// rest still run. Null or empty input returns true.
        /// </summary>
        public async Task<bool> ExecuteBatchSingleConnectionAsync(IEnumerable<Tuple<string, SQLiteParameter[]>> sqlCommands)
        {
            if (sqlCommands == null) return true;

            bool allSuccess = true;
            EnsureInitialized();
            using (var connection = new SQLiteConnection(_connectionString))
            {
                await connection.OpenAsync();
                foreach (var cmd in sqlCommands)
                {
                    using (var command = new SQLiteCommand(cmd.Item1, connection))
                    {
                        if (cmd.Item2?.Length > 0)
                            command.Parameters.AddRange(cmd.Item2);

                        var rowsAffected = await command.ExecuteNonQueryAsync();
                        if (rowsAffected <= 0)
                        {
                            allSuccess = false;
                        }
                    }
                }
            }

            return allSuccess;
        }
        /// <summary>
        /// All statements share one transaction, so any exception undoes them all. Row counts are
        /// ignored, so an UPDATE matching nothing still counts as success. sqlCommands is
        /// enumerated twice (Any, then the loop), so pass a materialized collection.
        /// </summary>
        public async Task<bool> ExecuteBatchAsync(IEnumerable<Tuple<string, SQLiteParameter[]>> sqlCommands)
        {
            if (sqlCommands == null || !sqlCommands.Any()) return true;

            return await ExecuteTransactionAsync(async (connection, transaction) =>
            {
                foreach (var cmd in sqlCommands)
                {
                    using (var command = new SQLiteCommand(cmd.Item1, connection, transaction))
                    {
                        if (cmd.Item2?.Length > 0)
                            command.Parameters.AddRange(cmd.Item2);

                        await command.ExecuteNonQueryAsync();
                    }
                }
                return true;
            });
        }
        /// <summary>
        /// The table name and keys go into the SQL text as given, and only values are parameters,
        /// so keys must be plain column names. Null values are stored as NULL. The returned id
        /// comes from last_insert_rowid on the same connection.
        /// </summary>
        public async Task<long> InsertAsync(string tableName, Dictionary<string, object> columnValues)
        {
            if (string.IsNullOrWhiteSpace(tableName))
                throw new ArgumentException("表名不能为空", nameof(tableName));

            if (columnValues == null || columnValues.Count == 0)
                throw new ArgumentException("列值不能为空", nameof(columnValues));

            var columns = string.Join(", ", columnValues.Keys);
            var values = string.Join(", ", columnValues.Keys.Select(k => $"@{k}"));

            var sql = $"INSERT INTO {tableName} ({columns}) VALUES ({values}); SELECT last_insert_rowid();";
            var parameters = columnValues.Select(kv => new SQLiteParameter($"@{kv.Key}", kv.Value ?? DBNull.Value))
                .ToArray();

            var result = await ExecuteScalarAsync(sql, parameters);
            return Convert.ToInt64(result);
        }

        public async Task<int> UpdateAsync(string tableName, Dictionary<string, object> columnValues, string whereCondition,
            params SQLiteParameter[] whereParameters)
        {
            if (string.IsNullOrWhiteSpace(tableName))
                throw new ArgumentException("表名不能为空", nameof(tableName));

            if (columnValues == null || columnValues.Count == 0)
                throw new ArgumentException("列值不能为空", nameof(columnValues));

            if (string.IsNullOrWhiteSpace(whereCondition))
                throw new ArgumentException("WHERE条件不能为空", nameof(whereCondition));

            var setClause = string.Join(", ", columnValues.Keys.Select(k => $"{k} = @{k}"));
            var sql = $"UPDATE {tableName} SET {setClause} WHERE {whereCondition}";

            var parameters = columnValues.Select(kv => new SQLiteParameter($"@{kv.Key}", kv.Value ?? DBNull.Value))
                .ToList();
            if (whereParameters != null)
                parameters.AddRange(whereParameters);

            return await ExecuteNonQueryAsync(sql, parameters.ToArray());
        }

        public async Task<int> DeleteAsync(string tableName, string whereCondition, params SQLiteParameter[] parameters)
        {
            if (string.IsNullOrWhiteSpace(tableName))
                throw new ArgumentException("表名不能为空", nameof(tableName));

            if (string.IsNullOrWhiteSpace(whereCondition))
                throw new ArgumentException("WHERE条件不能为空", nameof(whereCondition));

            var sql = $"DELETE FROM {tableName} WHERE {whereCondition}";
            return await ExecuteNonQueryAsync(sql, parameters);
        }

        /// <summary>
        /// With no condition every row is counted.
        /// </summary>
        public async Task<long> CountAsync(string tableName, string whereCondition = null, params SQLiteParameter[] parameters)
        {
            if (string.IsNullOrWhiteSpace(tableName))
                throw new ArgumentException("表名不能为空", nameof(tableName));

            var sql = $"SELECT COUNT(*) FROM {tableName}";
            if (!string.IsNullOrWhiteSpace(whereCondition))
                sql += $" WHERE {whereCondition}";

            var result = await ExecuteScalarAsync(sql, parameters);
            return Convert.ToInt64(result);
        }

        public async Task<bool> ExistsAsync(string tableName, string whereCondition, params SQLiteParameter[] parameters)
        {
            var count = await CountAsync(tableName, whereCondition, parameters);
            return count > 0;
        }

        /// <summary>
        /// pageIndex is zero-based: pageIndex 2, pageSize 10 gives LIMIT 10 OFFSET 20. Without
        /// orderBy SQLite row order is unspecified, so pages may overlap.
        /// </summary>
        public async Task<DataTable> GetPagedDataAsync(string tableName, string columns = "*",
            string whereCondition = null, string orderBy = null,
            int pageIndex = 0, int pageSize = 10, params SQLiteParameter[] parameters)
        {
            if (string.IsNullOrWhiteSpace(tableName))
                throw new ArgumentException("表名不能为空", nameof(tableName));

            var sql = $"SELECT {columns} FROM {tableName}";

            if (!string.IsNullOrWhiteSpace(whereCondition))
                sql += $" WHERE {whereCondition}";

            if (!string.IsNullOrWhiteSpace(orderBy))
                sql += $" ORDER BY {orderBy}";

            sql += $" LIMIT {pageSize} OFFSET {pageIndex * pageSize}";

            return await ExecuteQueryAsync(sql, parameters);
        }

        /// <summary>
        /// TRUNCATE copies the WAL into the database and resets the -wal file to zero bytes. Any
        /// error returns false without logging.
        /// </summary>
        public async Task<bool> CheckpointAsync()
        {
            try
            {
                using (var connection = new SQLiteConnection(_connectionString))
                {
                    await connection.OpenAsync();
                    using (var command = new SQLiteCommand("PRAGMA wal_checkpoint(TRUNCATE);", connection))
                    {
                        await command.ExecuteNonQueryAsync();
                    }
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Returns the journal mode text, the -wal file size in bytes (0 if absent or unreadable),
        /// and the third column of wal_checkpoint.
        /// </summary>
        public async Task<Tuple<string, long, int>> GetWalInfoAsync()
        {
            using (var connection = new SQLiteConnection(_connectionString))
            {
                await connection.OpenAsync();

                string mode = "";
                long walSize = 0;
                int walPages = 0;

                // 1. 先查日志模式（首次查询 - 使用独立的命令）
                using (var cmd = new SQLiteCommand("PRAGMA journal_mode;", connection))
                {
                    var result = await cmd.ExecuteScalarAsync();
                    mode = result?.ToString() ?? "";
                }

                // 2. 查WAL文件大小（文件操作）
                try
                {
                    // SQLite names the WAL file after the database path plus "-wal".
                    string walFile = _dbPath + "-wal";
                    if (File.Exists(walFile))
                    {
                        walSize = new FileInfo(walFile).Length;
                    }
                }
                catch
                {
                    // 忽略文件访问错误
                }

                // 3. 查WAL页数
                try
                {
                    using (var cmd = new SQLiteCommand("PRAGMA wal_checkpoint;", connection))
                    using (var reader = await cmd.ExecuteReaderAsync())
                    {
                        if (await reader.ReadAsync() && reader.FieldCount >= 3)
                        {
                            walPages = reader.GetInt32(2);
                        }
                    }
                }
                catch
                {
                    // 忽略wal_checkpoint查询错误
                }

                return Tuple.Create(mode, walSize, walPages);
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only an explicit Dispose checkpoints; the finalizer path does nothing. Wait(5000) blocks
        /// at most 5 seconds, after which disposal goes on while the checkpoint may still run.
        /// _disposed is not checked elsewhere, so the singleton keeps working afterwards.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (!_disposed && disposing)
            {
                // 服务关闭前最后一次checkpoint
                try { CheckpointAsync().Wait(5000); }
                catch { }
                _disposed = true;
            }
        }

        ~SqliteServiceDataAccessManager()
        {
            Dispose(false);
        }
    }
}
