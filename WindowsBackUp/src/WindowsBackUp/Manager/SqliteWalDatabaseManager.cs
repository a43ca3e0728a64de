using System;
using System.Data;
using System.Data.Common;
using System.Data.SQLite;
using System.IO;
using System.Threading.Tasks;
using System.Reflection;
using System.Linq;
using WindowsBackUp.Models.Enums;
using System.Collections.Generic;

namespace WindowsBackUp.Manager
{
    /// <summary>
    /// SQLite WAL模式数据库管理器
    /// 专门用于处理结构化数据的备份程序辅助应用记录
    /// 数据量较小（几MB到几十MB），但事务一致性要求高
    /// </summary>
    public sealed class SqliteWalDatabaseManager : IDisposable
    {
        /// <summary>
        /// Lazy&lt;T&gt; built from a factory caches an exception thrown by that factory. If
        /// initialization fails once, every later read of Instance rethrows the same exception for
        /// the life of the process.
        /// </summary>
        private static readonly Lazy<SqliteWalDatabaseManager> _instance = new Lazy<SqliteWalDatabaseManager>(() => new SqliteWalDatabaseManager());
        public static SqliteWalDatabaseManager Instance => _instance.Value;

        private const string DefaultDbPath = "backup.db";
        private readonly string _connectionString;
        private readonly string _dbPath;
        private readonly string _dirPath;
        private bool _disposed;
        private bool _initialized;
        private readonly object _initLock = new object();
        private SqliteWalDatabaseManager()
        {
            // The database lives in a "Configures" folder beside the executing assembly, where the
            // service (one folder below) also opens it. That location must be writable, or
            // initialization fails.
            _dirPath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "Configures");
            _dbPath = Path.Combine(_dirPath, DefaultDbPath);
            _connectionString = $"Data Source={_dbPath};Version=3;";
            // The folder, the file, the WAL mode and the tables are all set up on first access to
            // Instance. The EnsureInitialized calls in each helper then return at the first check.
            EnsureInitialized();
   
        }
        /// <summary>
        /// 获取数据库连接字符串
        /// </summary>
        public string ConnectionString => _connectionString;

        /// <summary>
        /// 确保数据库已初始化（线程安全）
        /// </summary>
        private void EnsureInitialized()
        {
            if (_initialized) return;

            // This is double-checked locking. The first test skips the lock once setup is done.
            // The second test stops a thread that waited on the lock from initializing again.
            lock (_initLock)
            {
                if (_initialized) return;

                InitializeDatabase();
                _initialized = true;
            }
        }

        /// <summary>
        /// 初始化数据库，创建WAL模式
        /// </summary>
        private void InitializeDatabase()
        {
            try
            {
                if (!Directory.Exists(_dirPath))
                {
                    Directory.CreateDirectory(_dirPath);
                }

                // This is checked before CreateFile. Every start runs CreateAllTables, whose
                // statements skip tables that already exist. UpgradeDatabaseSchema then adds the
                // TaskType column, BackupSystemTaskInfo and BackupTaskLogInfo where missing.
                bool isFirstInit = !File.Exists(_dbPath);

                if (isFirstInit)
                {
                    SQLiteConnection.CreateFile(_dbPath);
                }

                using (var connection = new SQLiteConnection(_connectionString))
                {
                    connection.Open();

                    // 设置WAL模式
                    ExecutePragmaCommand(connection, "PRAGMA journal_mode=WAL;");

                    // 性能优化设置
                    SetupPerformanceOptimizations(connection);

                    // 初始化时创建所有表
                    // Tables are created before UpgradeDatabaseSchema runs because the
                    // upgrade's ALTER TABLE needs BackupTask to exist. On a new file the
                    // upgrade then finds everything present and changes nothing.
                    CreateAllTables(connection);

                    // 升级现有数据库结构
                    UpgradeDatabaseSchema(connection);
                }
            }
            catch (Exception ex)
            {
                // Any setup failure, whether folder, file or SQL, surfaces as one exception type.
                // The original error is kept as InnerException.
                throw new InvalidOperationException($"初始化数据库失败: {ex.Message}", ex);
            }
        }

        /// <summary>
        /// 升级数据库结构，确保包含最新的表结构 
        /// </summary>
        private void UpgradeDatabaseSchema(SQLiteConnection connection)
        {
            // 检查并创建TaskType字段
            var pragmaCommand = "PRAGMA table_info(BackupTask);";
            bool taskTypeColumnExists = false;
            // table_info returns one row per column, and the "name" field holds the column name.
            // Zero rows means the table itself does not exist.
            using (var command = new SQLiteCommand(pragmaCommand, connection))
            using (var reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    var columnName = reader["name"].ToString();
                    if (columnName == "TaskType")
                    {
                        taskTypeColumnExists = true;
                    }
                }
            }

            // 如果TaskType字段不存在，添加它
            if (!taskTypeColumnExists)
            {
                // Existing rows read TaskType as 0 after this ALTER.
                var addTaskTypeColumn = "ALTER TABLE BackupTask ADD COLUMN TaskType INTEGER DEFAULT 0;";
                using (var alterCommand = new SQLiteCommand(addTaskTypeColumn, connection))
                {
                    alterCommand.ExecuteNonQuery();
                }
            }

            // 检查并创建BackupSystemTaskInfo表
            var checkBackupSystemTaskInfoTableExistsQuery = "SELECT name FROM sqlite_master WHERE type='table' AND name='BackupSystemTaskInfo';";
            bool backupSystemTaskInfoTableExists = false;
            using (var command = new SQLiteCommand(checkBackupSystemTaskInfoTableExistsQuery, connection))
            using (var reader = command.ExecuteReader())
            {
                // Read() is true only when sqlite_master has a row for that table name.
                backupSystemTaskInfoTableExists = reader.Read();
            }

            // 如果BackupSystemTaskInfo表不存在，创建它
            if (!backupSystemTaskInfoTableExists)
            {
                var createBackupSystemTaskInfoTableQuery = CreateDataBaseTable(DataBaseTableType.BackupSystemTaskInfo);
                using (var command = new SQLiteCommand(createBackupSystemTaskInfoTableQuery, connection))
                {
                    command.ExecuteNonQuery();
                }
            }

            // 检查并创建BackupTaskLogInfo表
            var checkBackupTaskLogInfoTableExistsQuery = "SELECT name FROM sqlite_master WHERE type='table' AND name='BackupTaskLogInfo';";
            bool backupTaskLogInfoTableExists = false;
            using (var command = new SQLiteCommand(checkBackupTaskLogInfoTableExistsQuery, connection))
            using (var reader = command.ExecuteReader())
            {
                backupTaskLogInfoTableExists = reader.Read();
            }

            // 如果BackupTaskLogInfo表不存在，创建它
            if (!backupTaskLogInfoTableExists)
            {
                var createBackupTaskLogInfoTableQuery = CreateDataBaseTable(DataBaseTableType.BackupTaskLogInfo);
                using (var command = new SQLiteCommand(createBackupTaskLogInfoTableQuery, connection))
                {
                    command.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// 执行PRAGMA命令
        /// </summary>
        private void ExecutePragmaCommand(SQLiteConnection connection, string pragma)
        {
            using (var command = new SQLiteCommand(pragma, connection))
            {
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// 设置性能优化参数
        /// </summary>
        private void SetupPerformanceOptimizations(SQLiteConnection connection)
        {
            // A negative cache_size is measured in KiB, so -2000 gives about 2 MB. busy_timeout is
            // in milliseconds, so 5000 waits up to 5 seconds on a lock. wal_autocheckpoint counts
            // pages, not bytes.
            var optimizations = new[]
            {
                "PRAGMA synchronous=NORMAL;",      // 平衡性能和持久性
                "PRAGMA wal_autocheckpoint=1000;", // 每1000页自动检查点
                "PRAGMA busy_timeout=5000;",       // 5秒超时
                "PRAGMA cache_size=-2000;",         // 2MB缓存
                "PRAGMA temp_store=MEMORY;"        // 临时表使用内存
            };

            foreach (var pragma in optimizations)
            {
                ExecutePragmaCommand(connection, pragma);
            }
        }

        /// <summary>
        /// 创建所有表
        /// </summary>
        private void CreateAllTables(SQLiteConnection connection)
        {
            // Every enum value is tried. Values with no case in CreateDataBaseTable return an
            // empty string and are skipped. The DDL declares no foreign keys, so creation order
            // does not matter.
            foreach (DataBaseTableType tableType in Enum.GetValues(typeof(DataBaseTableType)).Cast<DataBaseTableType>())
            {
                var sql = CreateDataBaseTable(tableType);
                if (!string.IsNullOrEmpty(sql))
                {
                    using (var command = new SQLiteCommand(sql, connection))
                    {
                        command.ExecuteNonQuery();
                    }
                }
            }
        }

        /// <summary>
        /// 创建数据库表
        /// </summary>
        private string CreateDataBaseTable(DataBaseTableType tableType)
        {
            switch (tableType)
            {
                case DataBaseTableType.BackupTask:
                    // IF NOT EXISTS lets these statements run again against a database that
                    // already has the table without error.
                    return @"CREATE TABLE IF NOT EXISTS BackupTask (
                            ID INTEGER PRIMARY KEY AUTOINCREMENT,
                            TaskName TEXT NOT NULL,
                            SourcePath TEXT,
                            TargetPath TEXT,
                            TaskType INTEGER DEFAULT 0, -- 0: 全量复制, 1: 增量复制(仅全盘备份有效)
                            Status INTEGER DEFAULT 0,
                            CreatedDate DATETIME DEFAULT CURRENT_TIMESTAMP,
                            ModifiedDate DATETIME DEFAULT CURRENT_TIMESTAMP,
                            OperatingSystemInfo TEXT -- 本机操作系统相关信息（桌面版/专业版/企业版）
                            );";
                case DataBaseTableType.SuccessDocument:
                    return @"CREATE TABLE IF NOT EXISTS SuccessDocument (
                            ID INTEGER PRIMARY KEY AUTOINCREMENT,
                            TaskID INTEGER NOT NULL,
                            StartTime DATETIME,
                            ActualEndTime DATETIME,
                            OperationStatus TEXT,
                            IfUpDatePointer INTEGER DEFAULT 0, -- 0: 不更新指针, 1: 更新指针
                            CreatedDate DATETIME DEFAULT CURRENT_TIMESTAMP,
                            ModifiedDate DATETIME DEFAULT CURRENT_TIMESTAMP
                            );";
                case DataBaseTableType.BackupSystemTaskInfo:
            return @"CREATE TABLE IF NOT EXISTS BackupSystemTaskInfo (
                            ID INTEGER PRIMARY KEY AUTOINCREMENT,
                            TaskID INTEGER NOT NULL,
                            TaskType INTEGER NOT NULL, 
                            DiskSign INTEGER,
                            ModifiedDate DATETIME DEFAULT CURRENT_TIMESTAMP
                            );";

                case DataBaseTableType.BackUpFileTaskInfo:
                            return @"CREATE TABLE IF NOT EXISTS BackUpFileTaskInfo (
                            ID INTEGER PRIMARY KEY AUTOINCREMENT,
                            TaskID INTEGER NOT NULL,
                            SourcePath TEXT,
                            TargetPath TEXT,
                            LastBackupTime DATETIME,
                            IsAggregatedBackup INTEGER DEFAULT 0,
                            ModifiedDate DATETIME DEFAULT CURRENT_TIMESTAMP
                            );";

                case DataBaseTableType.BackupDiskOrPartInfo:
                    return @"CREATE TABLE IF NOT EXISTS BackupDiskOrPartInfo (
                            ID INTEGER PRIMARY KEY AUTOINCREMENT,
                            TaskID INTEGER NOT NULL,
                            DiskSign INTEGER NOT NULL,
                            LastBackupTime DATETIME,
                            ModifiedDate DATETIME DEFAULT CURRENT_TIMESTAMP
                            );";

                case DataBaseTableType.BackupTaskLogInfo:
                    return @"CREATE TABLE IF NOT EXISTS BackupTaskLogInfo (
                            ID INTEGER PRIMARY KEY AUTOINCREMENT,
                            TaskID INTEGER NOT NULL,
                            TaskName TEXT NOT NULL,
                            LogPath TEXT NOT NULL,
                            LogFileName TEXT NOT NULL,
                            LogDate DATETIME NOT NULL,
                            FileSize INTEGER DEFAULT 0,
                            ModifiedDate DATETIME DEFAULT CURRENT_TIMESTAMP
                            );";

                case DataBaseTableType.BackupTaskTable:
                    return @"CREATE TABLE IF NOT EXISTS BackupTaskTable (
                            TaskId INTEGER PRIMARY KEY AUTOINCREMENT,
                            TaskName TEXT,
                            TaskType INTEGER DEFAULT 0,
                            TaskStatus INTEGER DEFAULT 0,
                            FileSavePath TEXT,
                            LastSuccessTime INTEGER DEFAULT 0,
                            CreateTime INTEGER DEFAULT 0,
                            BackupDiskPartData TEXT,
                            IsDeleted INTEGER DEFAULT 0
                            );";

                case DataBaseTableType.BackupSuccessDocumentsTable:
                    return @"CREATE TABLE IF NOT EXISTS BackupSuccessDocumentsTable (
                            Id INTEGER PRIMARY KEY AUTOINCREMENT,
                            TaskId INTEGER NOT NULL,
                            Name TEXT,
                            BackupGuid TEXT,
                            BackupExtent INTEGER DEFAULT 0,
                            SuccessTime INTEGER DEFAULT 0,
                            FilePath TEXT,
                            IsDeleted INTEGER DEFAULT 0
                            );";

                case DataBaseTableType.BackupSystemTaskInfoTable:
                    // TaskId is UNIQUE, so the helper's INSERT OR REPLACE keeps one row per task.
                    return @"CREATE TABLE IF NOT EXISTS BackupSystemTaskInfoTable (
                            Id INTEGER PRIMARY KEY AUTOINCREMENT,
                            TaskId INTEGER NOT NULL UNIQUE,
                            TotalItemSize REAL DEFAULT 0,
                            TotalSelectCount INTEGER DEFAULT 0,
                            TargetDirPath TEXT,
                            WindowsVersion TEXT,
                            IsOnlyCheckSystem INTEGER DEFAULT 0,
                            BackupMsgSendInfo TEXT
                            );";

                case DataBaseTableType.BackupFileTaskInfoTable:
                    return @"CREATE TABLE IF NOT EXISTS BackupFileTaskInfoTable (
                            Id INTEGER PRIMARY KEY AUTOINCREMENT,
                            TaskId INTEGER NOT NULL UNIQUE,
                            TotalItemSize REAL DEFAULT 0,
                            TotalSelectCount INTEGER DEFAULT 0,
                            TargetDirPath TEXT,
                            BackupMsgSendInfo TEXT
                            );";

                case DataBaseTableType.BackupDiskTaskInfoTable:
                    return @"CREATE TABLE IF NOT EXISTS BackupDiskTaskInfoTable (
                            Id INTEGER PRIMARY KEY AUTOINCREMENT,
                            TaskId INTEGER NOT NULL UNIQUE,
                            TotalItemSize REAL DEFAULT 0,
                            TotalSelectCount INTEGER DEFAULT 0,
                            TargetDirPath TEXT,
                            BackupMsgSendInfo TEXT
                            );";

                case DataBaseTableType.BackupTaskLogTable:
                    return @"CREATE TABLE IF NOT EXISTS BackupTaskLogTable (
                            Id INTEGER PRIMARY KEY AUTOINCREMENT,
                            TaskId INTEGER NOT NULL,
                            OperateType INTEGER DEFAULT 0,
                            CreateTime INTEGER DEFAULT 0
                            );";

                case DataBaseTableType.TaskExecutePlan:
                    // Shared with the service, which reads the due plans and writes them back.
                    // plan_type 0 one-time, 1 timed, 2 boot count; both flags store 1 for true.
                    return @"CREATE TABLE IF NOT EXISTS task_execute_plan (
                            id INTEGER PRIMARY KEY AUTOINCREMENT,
                            task_id INTEGER NOT NULL,
                            plan_type INTEGER NOT NULL DEFAULT 0,
                            create_time INTEGER NOT NULL DEFAULT 0,
                            timed_plan_time INTEGER NOT NULL DEFAULT 0,
                            timed_time_type INTEGER NOT NULL DEFAULT 0,
                            behave_plan_count INTEGER NOT NULL DEFAULT 0,
                            created_windows_start_count INTEGER NOT NULL DEFAULT 0,
                            is_open_auto_clean INTEGER NOT NULL DEFAULT 0,
                            clean_retain_max_count INTEGER NOT NULL DEFAULT 0,
                            is_deleted INTEGER NOT NULL DEFAULT 0
                            );";

                case DataBaseTableType.AutoClearPathInfo:
                    // Shared with the service, which deletes the pending paths (clear_states 0)
                    // and marks their rows.
                    return @"CREATE TABLE IF NOT EXISTS auto_clear_pathinfo (
                            id INTEGER PRIMARY KEY AUTOINCREMENT,
                            task_id INTEGER NOT NULL,
                            deleted_dir_path TEXT,
                            clear_states INTEGER NOT NULL DEFAULT 0,
                            clear_type INTEGER NOT NULL DEFAULT 0,
                            is_deleted INTEGER NOT NULL DEFAULT 0
                            );";

                default:
                    // An empty string tells CreateAllTables there is nothing to create for this
                    // type.
                    return string.Empty;
            }

        }


        /// <summary>
        /// 异步执行非查询SQL命令（INSERT, UPDATE, DELETE, CREATE TABLE等）
        /// </summary>
        public async Task<int> ExecuteNonQueryAsync(string sql, params SQLiteParameter[] parameters)
        {
            EnsureInitialized();

            using (var connection = new SQLiteConnection(_connectionString))
            {
                await connection.OpenAsync();

                using (var command = new SQLiteCommand(sql, connection))
                {
                    // A caller can pass null explicitly to a params array, so both null and empty
                    // mean no parameters.
                    if (parameters != null && parameters.Length > 0)
                    {
                        command.Parameters.AddRange(parameters);
                    }

                    return await command.ExecuteNonQueryAsync();
                }
            }
        }

        /// <summary>
        /// 异步执行查询SQL命令，返回单个值
        /// </summary>
        public async Task<object> ExecuteScalarAsync(string sql, params SQLiteParameter[] parameters)
        {
            EnsureInitialized();

            using (var connection = new SQLiteConnection(_connectionString))
            {
                await connection.OpenAsync();

                using (var command = new SQLiteCommand(sql, connection))
                {
                    if (parameters != null && parameters.Length > 0)
                    {
                        command.Parameters.AddRange(parameters);
                    }

                    return await command.ExecuteScalarAsync();
                }
            }
        }

        /// <summary>
        /// 异步执行查询SQL命令，返回DataTable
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
                    {
                        command.Parameters.AddRange(parameters);
                    }

                    using (var adapter = new SQLiteDataAdapter(command))
                    {
                        var dataTable = new DataTable();
                        // Fill runs synchronously on the calling thread. Only opening the
                        // connection is awaited.
                        adapter.Fill(dataTable);
                        return dataTable;
                    }
                }
            }
        }

        /// <summary>
        /// 异步执行非查询SQL命令，参数为名称与值的字典
        /// </summary>
        public async Task<int> ExecuteAsync(string sql, Dictionary<string, object> parameters)
        {
            return await ExecuteNonQueryAsync(sql, ToParameters(parameters));
        }

        /// <summary>
        /// 异步执行查询SQL命令，参数为名称与值的字典，返回DataTable
        /// </summary>
        public async Task<DataTable> ExecuteQueryAsync(string sql, Dictionary<string, object> parameters)
        {
            return await ExecuteQueryAsync(sql, ToParameters(parameters));
        }

        /// <summary>
        /// 异步执行查询SQL命令，返回DataSet
        /// </summary>
        public async Task<DataSet> ExecuteDataSetAsync(string sql, params SQLiteParameter[] parameters)
        {
            var dataSet = new DataSet();
            dataSet.Tables.Add(await ExecuteQueryAsync(sql, parameters));
            return dataSet;
        }

        /// <summary>
        /// 异步获取已打开的数据库连接，由调用方释放
        /// </summary>
        public async Task<SQLiteConnection> GetConnectionAsync()
        {
            EnsureInitialized();

            var connection = new SQLiteConnection(_connectionString);
            await connection.OpenAsync();
            return connection;
        }

        /// <summary>
        /// 字典的键是参数名，值为null时写入NULL
        /// </summary>
        private static SQLiteParameter[] ToParameters(Dictionary<string, object> parameters)
        {
            return parameters?.Select(kvp => new SQLiteParameter(kvp.Key, kvp.Value ?? DBNull.Value)).ToArray();
        }

        /// <summary>
        /// 异步执行查询SQL命令，使用回调读取结果
        /// 适用于大数据量查询，避免加载所有数据到内存
        /// </summary>
        public async Task ExecuteReaderAsync(string sql, Func<DbDataReader, Task> readerAction, params SQLiteParameter[] parameters)
        {
            EnsureInitialized();

            using (var connection = new SQLiteConnection(_connectionString))
            {
                await connection.OpenAsync();

                using (var command = new SQLiteCommand(sql, connection))
                {
                    if (parameters != null && parameters.Length > 0)
                    {
                        command.Parameters.AddRange(parameters);
                    }

                    // With CloseConnection, disposing the reader also closes the connection.
                    // readerAction is called once per row and must finish with the row before
                    // returning. After ConfigureAwait(false), it may run off the caller's
                    // synchronization context.
                    using (var reader = await command.ExecuteReaderAsync(CommandBehavior.CloseConnection).ConfigureAwait(false))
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
        /// 异步事务执行多个SQL命令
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
                        // The transaction commits only when the callback returns true. A return of
                        // false, or any exception, rolls back everything done inside it, and the
                        // exception is then rethrown. Commands inside the callback must be given
                        // this transaction.
                        bool result = await transactionAction(connection, transaction);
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
        /// 异步批量SQL执行
        /// </summary>
        public async Task<bool> ExecuteBatchAsync(IEnumerable<Tuple<string, SQLiteParameter[]>> sqlCommands)
        {
            // A null or empty list returns true without opening a connection. The sequence is
            // enumerated here and again in the loop below, so a lazily generated sequence is
            // produced twice.
            if (sqlCommands == null || !sqlCommands.Any())
                return true;

            return await ExecuteTransactionAsync(async (connection, transaction) =>
            {
                foreach (var command in sqlCommands)
                {
                    // Each command is bound to the shared transaction, so one failing statement
                    // rolls back the whole batch.
                    using (var sqlCommand = new SQLiteCommand(command.Item1, connection, transaction))
                    {
                        if (command.Item2 != null && command.Item2.Length > 0)
                        {
                            sqlCommand.Parameters.AddRange(command.Item2);
                        }

                        await sqlCommand.ExecuteNonQueryAsync();
                    }
                }
                return true;
            });
        }

        /// <summary>
        /// 异步插入数据
        /// </summary>
        public async Task<long> InsertAsync(string tableName, Dictionary<string, object> columnValues)
        {
            if (string.IsNullOrWhiteSpace(tableName))
                throw new ArgumentException("表名不能为空", nameof(tableName));

            if (columnValues == null || columnValues.Count == 0)
                throw new ArgumentException("列值不能为空", nameof(columnValues));

            // Keys and tableName are pasted into the SQL text, so they must be real identifiers
            // from code. Values travel only as parameters. For {"TaskID":3,"LogPath":"x"} this
            // builds INSERT INTO T (TaskID, LogPath) VALUES (@TaskID, @LogPath); SELECT
            // last_insert_rowid();
            var columns = string.Join(", ", columnValues.Keys);
            var parameters = string.Join(", ", columnValues.Keys.Select(k => "@" + k));
            var sql = $"INSERT INTO {tableName} ({columns}) VALUES ({parameters}); SELECT last_insert_rowid();";

            var sqlParams = columnValues.Select(kvp => new SQLiteParameter("@" + kvp.Key, kvp.Value)).ToArray();
            // Both statements run on the same new connection, so last_insert_rowid() returns the
            // row inserted here and not one inserted by another call.
            var result = await ExecuteScalarAsync(sql, sqlParams);
            return Convert.ToInt64(result);
        }

        /// <summary>
        /// 异步更新数据
        /// </summary>
        public async Task<int> UpdateAsync(string tableName, Dictionary<string, object> columnValues, string whereCondition, params SQLiteParameter[] whereParameters)
        {
            if (string.IsNullOrWhiteSpace(tableName))
                throw new ArgumentException("表名不能为空", nameof(tableName));

            if (columnValues == null || columnValues.Count == 0)
                throw new ArgumentException("列值不能为空", nameof(columnValues));

            // An empty condition is rejected so that a single call can never rewrite every row of
            // the table.
            if (string.IsNullOrWhiteSpace(whereCondition))
                throw new ArgumentException("WHERE条件不能为空", nameof(whereCondition));

            // SET parameters are named after their columns and share one parameter list with
            // whereParameters. A where parameter must not reuse a column key's name, such as @ID
            // when "ID" is also being set.
            var setClause = string.Join(", ", columnValues.Keys.Select(k => $"{k} = @{k}"));
            var sql = $"UPDATE {tableName} SET {setClause} WHERE {whereCondition}";

            var parameters = columnValues.Select(kvp => new SQLiteParameter("@" + kvp.Key, kvp.Value)).ToList();
            if (whereParameters != null)
            {
                parameters.AddRange(whereParameters);
            }

            return await ExecuteNonQueryAsync(sql, parameters.ToArray());
        }

        /// <summary>
        /// 异步删除数据
        /// </summary>
        public async Task<int> DeleteAsync(string tableName, string whereCondition, params SQLiteParameter[] parameters)
        {
            if (string.IsNullOrWhiteSpace(tableName))
                throw new ArgumentException("表名不能为空", nameof(tableName));

            // An empty condition is rejected so that a single call can never delete every row of
            // the table.
            if (string.IsNullOrWhiteSpace(whereCondition))
                throw new ArgumentException("WHERE条件不能为空", nameof(whereCondition));

            var sql = $"DELETE FROM {tableName} WHERE {whereCondition}";

            return await ExecuteNonQueryAsync(sql, parameters);
        }

        /// <summary>
        /// 异步获取记录总数
        /// </summary>
        public async Task<long> CountAsync(string tableName, string whereCondition = null, params SQLiteParameter[] parameters)
        {
            if (string.IsNullOrWhiteSpace(tableName))
                throw new ArgumentException("表名不能为空", nameof(tableName));

            var sql = $"SELECT COUNT(*) FROM {tableName}";
            if (!string.IsNullOrWhiteSpace(whereCondition))
            {
                sql += $" WHERE {whereCondition}";
            }

            var result = await ExecuteScalarAsync(sql, parameters);
            return Convert.ToInt64(result);
        }

        /// <summary>
        /// 异步判断记录是否存在
        /// </summary>
        public async Task<bool> ExistsAsync(string tableName, string whereCondition, params SQLiteParameter[] parameters)
        {
            return await CountAsync(tableName, whereCondition, parameters) > 0;
        }

        /// <summary>
        /// 异步分页查询
        /// </summary>
        public async Task<DataTable> GetPagedDataAsync(string tableName, string columns = "*", string whereCondition = null,
            string orderBy = null, int pageIndex = 0, int pageSize = 10, params SQLiteParameter[] parameters)
        {
            if (string.IsNullOrWhiteSpace(tableName))
                throw new ArgumentException("表名不能为空", nameof(tableName));

            var sql = $"SELECT {columns} FROM {tableName}";

            if (!string.IsNullOrWhiteSpace(whereCondition))
            {
                sql += $" WHERE {whereCondition}";
            }

            if (!string.IsNullOrWhiteSpace(orderBy))
            {
                sql += $" ORDER BY {orderBy}";
            }

            // For example, pageIndex 2 with pageSize 10 gives LIMIT 10 OFFSET 20, which is rows 21
            // to 30. The product is unchecked int arithmetic, so very large values wrap around.
            // Without orderBy, SQLite does not promise a stable row order between pages.
            sql += $" LIMIT {pageSize} OFFSET {pageIndex * pageSize}";

            return await ExecuteQueryAsync(sql, parameters);
        }

        /// <summary>
        /// 异步执行WAL检查点
        /// </summary>
        public async Task<bool> CheckpointAsync()
        {
            try
            {
                using (var connection = new SQLiteConnection(_connectionString))
                {
                    await connection.OpenAsync();

                    var cmd = "PRAGMA wal_checkpoint(TRUNCATE);";
                    using (var command = new SQLiteCommand(cmd, connection))
                    {
                        await command.ExecuteNonQueryAsync();
                        return true;
                    }
                }
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// 异步获取WAL信息
        /// </summary>
        public async Task<Tuple<string, long, int>> GetWalInfoAsync()
        {
            using (var connection = new SQLiteConnection(_connectionString))
            {
                await connection.OpenAsync();

                // 获取当前journal模式
                string journalMode = string.Empty;
                using (var command = new SQLiteCommand("PRAGMA journal_mode;", connection))
                {
                    object result = await command.ExecuteScalarAsync();
                    journalMode = result?.ToString() ?? string.Empty;
                }

                // 获取WAL文件大小
                long walSize = 0;
                try
                {
                    // SQLite keeps the write-ahead log next to the database under the same name
                    // with "-wal" appended. The file may be absent after a truncating checkpoint
                    // or before the first write.
                    string walPath = _dbPath + "-wal";
                    if (File.Exists(walPath))
                    {
                        walSize = new FileInfo(walPath).Length;
                    }
                }
                catch
                {
                    // 忽略文件访问错误
                }

                // 获取WAL相关信息
                int walPages = 0;
                try
                {
                    using (var command = new SQLiteCommand("PRAGMA wal_checkpoint(PASSIVE);", connection))
                    using (var reader = await command.ExecuteReaderAsync())
                    {
                        if (await reader.ReadAsync() && reader.FieldCount >= 3)
                        {
                            walPages = reader.GetInt32(1);
                        }
                    }
                }
                catch
                {
                    // 忽略获取WAL页面数错误
                }

                return Tuple.Create(journalMode, walSize, walPages);
            }
        }

        /// <summary>
        /// 执行非查询SQL命令（INSERT, UPDATE, DELETE, CREATE TABLE等）
        /// </summary>
        public int ExecuteNonQuery(string sql, params SQLiteParameter[] parameters)
        {
            // GetAwaiter().GetResult() rethrows the original exception instead of wrapping it in
            // an AggregateException. The calling thread is blocked until the query finishes.
            return ExecuteNonQueryAsync(sql, parameters).GetAwaiter().GetResult();
        }

        /// <summary>
        /// 执行查询SQL命令，返回单个值
        /// </summary>
        public object ExecuteScalar(string sql, params SQLiteParameter[] parameters)
        {
            return ExecuteScalarAsync(sql, parameters).GetAwaiter().GetResult();
        }

        /// <summary>
        /// 执行查询SQL命令，返回DataTable
        /// </summary>
        public DataTable ExecuteQuery(string sql, params SQLiteParameter[] parameters)
        {
            return ExecuteQueryAsync(sql, parameters).GetAwaiter().GetResult();
        }

        /// <summary>
        /// 释放资源
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            if (!_disposed && disposing)
            {
                try
                {
                    // 尝试执行最终的WAL检查点
                    CheckpointAsync().Wait(5000);
                }
                catch
                {
                    // 忽略Dispose过程中的异常
                }
                finally
                {
                    // This is set in finally, so a slow or failed checkpoint still marks the
                    // instance as disposed and a second Dispose does nothing.
                    _disposed = true;
                }
            }
        }
    }
}
