using System.Collections.Generic;
using System.IO;
using System.Linq;
using WindowsBackUp.Helper;
using WindowsBackUp.Manager;
using WindowsBackUp.Models.BackupDataBase;
using WindowsBackUp.Models.Enums;
using WindowsBackUp.Models.PipeMsgModels;
using Xunit;

namespace ClientTests
{
    /// <summary>
    /// The client's task database through BackupDataAccessHelper.Instance. SqliteWalDatabaseManager
    /// creates the tables at first use, in Configures beside the client assembly; the folder is
    /// emptied once before the first test and left holding a database file without tables, as an
    /// earlier start that failed before its tables would leave it.
    /// </summary>
    public class TaskDatabaseTests
    {
        private static readonly BackupDataAccessHelper Helper = FreshHelper();

        private static BackupDataAccessHelper FreshHelper()
        {
            var dir = Path.Combine(Path.GetDirectoryName(typeof(SqliteWalDatabaseManager).Assembly.Location), "Configures");
            if (Directory.Exists(dir))
            {
                Directory.Delete(dir, true);
            }
            Directory.CreateDirectory(dir);
            File.WriteAllBytes(Path.Combine(dir, "backup.db"), new byte[0]);
            return BackupDataAccessHelper.Instance;
        }

        /// <summary>
        /// Written through the database manager, so a test can store any IsDeleted
        /// (CreateBackupTaskAsync always stores 0).
        /// </summary>
        private static long AddTask(string name, BackupType type, int isDeleted = 0)
        {
            return SqliteWalDatabaseManager.Instance.InsertAsync(BackupDataBaseConst.SQL.TableBackupTask, new Dictionary<string, object>
            {
                ["TaskName"] = name,
                ["TaskType"] = (int)type,
                ["FileSavePath"] = "/backups/" + name,
                ["CreateTime"] = 1700000000,
                ["BackupDiskPartData"] = "",
                ["IsDeleted"] = isDeleted,
            }).GetAwaiter().GetResult();
        }

        [Fact]
        public void SavedTaskIsReadBackWithItsSystemFileAndDiskInfo()
        {
            var taskId = AddTask("system-1", BackupType.System);
            Helper.CreateOrUpdateSystemTaskInfoAsync(new BackupSystemTaskInfo { TaskId = taskId, TotalItemSize = 2.5, TotalSelectCount = 3, TargetDirPath = "/t", WindowsVersion = "10", IsOnlyCheckSystem = 1, BackupMsgSendInfo = "{}" }).GetAwaiter().GetResult();
            Helper.CreateOrUpdateFileTaskInfoAsync(new BackupFileTaskInfo { TaskId = taskId, TotalItemSize = 4, TotalSelectCount = 5, TargetDirPath = "/f", BackupMsgSendInfo = "{}" }).GetAwaiter().GetResult();
            Helper.CreateOrUpdateDiskTaskInfoAsync(new BackupDiskOrPartInfo { TaskId = taskId, TotalItemSize = 6, TotalSelectCount = 7, TargetDirPath = "/d", BackupMsgSendInfo = "{}" }).GetAwaiter().GetResult();

            var task = Helper.GetBackupTaskAsync(taskId).GetAwaiter().GetResult();
            Assert.Equal("system-1", task.TaskName);
            Assert.Equal(BackupType.System, task.TaskType);
            Assert.Equal("10", Helper.GetSystemTaskInfoAsync(taskId).GetAwaiter().GetResult().WindowsVersion);
            Assert.Equal("/f", Helper.GetFileTaskInfoAsync(taskId).GetAwaiter().GetResult().TargetDirPath);
            Assert.Equal(7, Helper.GetDiskTaskInfoAsync(taskId).GetAwaiter().GetResult().TotalSelectCount);
        }

        [Fact]
        public void SuccessDocumentAndLogAreListedByTask()
        {
            var taskId = AddTask("files-1", BackupType.Files);

            var documentId = Helper.CreateSuccessDocumentAsync(new SuccessDocument { TaskId = taskId, Name = "doc", BackupGuid = "g", SuccessTime = 1700000100, FilePath = "/backups/doc.bak" }).GetAwaiter().GetResult();
            var logId = Helper.CreateTaskLogAsync(new BackupTaskLogInfo { TaskId = taskId, CreateTime = 1700000200 }).GetAwaiter().GetResult();

            Assert.True(documentId > 0);
            Assert.True(logId > 0);
            Assert.Equal(documentId, Helper.GetSuccessDocumentsByTaskIdAsync(taskId).GetAwaiter().GetResult().Single().Archive_Id);
            Assert.Equal(logId, Helper.GetTaskLogsAsync(taskId).GetAwaiter().GetResult().Single().Id);
        }

        [Fact]
        public void TasksMarkedDeletedAreLeftOutOfTheList()
        {
            var kept = AddTask("disk-1", BackupType.Disk);
            var deleted = AddTask("disk-2", BackupType.Disk, isDeleted: 2);

            var ids = Helper.GetAllBackupTasksAsync().GetAwaiter().GetResult().Select(t => t.TaskId).ToList();

            Assert.Contains(kept, ids);
            Assert.DoesNotContain(deleted, ids);
        }

        /// <summary>
        /// A new system and disk task as the create page saves them; the task list's complete info
        /// reads them back by type through these getters (its plan lookup needs the string table).
        /// </summary>
        [Fact]
        public void SystemAndDiskTasksAreSavedWithTheirIdsAndReadBackWithTheirRequest()
        {
            var systemId = Helper.CreateBackupTaskAsync(new BackupTask { TaskName = "sys", TaskType = BackupType.System, FileSavePath = "/backups" }).GetAwaiter().GetResult();
            var diskId = Helper.CreateBackupTaskAsync(new BackupTask { TaskName = "disk", TaskType = BackupType.Disk, FileSavePath = "/backups" }).GetAwaiter().GetResult();
            var request = new BaseLibCommunicationSendInfo<DiskBackUpPipeMsgSendInfo> { Request_cmd = 9, Data = new DiskBackUpPipeMsgSendInfo { Backup_file_path = "/backups/sys/sys.bsb" } }.SerializeJsonCaseName();
            Helper.CreateOrUpdateSystemTaskInfoAsync(new BackupSystemTaskInfo { TaskId = systemId, TargetDirPath = "/backups/sys", BackupMsgSendInfo = request }).GetAwaiter().GetResult();
            Helper.CreateOrUpdateDiskTaskInfoAsync(new BackupDiskOrPartInfo { TaskId = diskId, TargetDirPath = "/backups/disk", BackupMsgSendInfo = "{}" }).GetAwaiter().GetResult();

            Assert.True(systemId > 0 && diskId > systemId);
            Assert.Equal(0, Helper.GetBackupTaskByIdAsync(systemId).GetAwaiter().GetResult().IsDeleted);
            var systemInfo = Helper.GetSystemTaskInfoAsync(systemId).GetAwaiter().GetResult();
            Assert.Equal("/backups/sys", systemInfo.TargetDirPath);
            Assert.Equal("/backups/sys/sys.bsb", systemInfo.BackupMsgSendInfo.DerializeJson<BaseLibCommunicationSendInfo<DiskBackUpPipeMsgSendInfo>>().Data.Backup_file_path);
            Assert.Equal("/backups/disk", Helper.GetDiskTaskInfoAsync(diskId).GetAwaiter().GetResult().TargetDirPath);
            Assert.Contains(diskId, Helper.GetAllBackupTasksAsync().GetAwaiter().GetResult().Select(t => t.TaskId));
        }

        /// <summary>
        /// The success document names the file the request wrote: &lt;target&gt;/&lt;name&gt;/&lt;name&gt; plus the extension.
        /// </summary>
        [Fact]
        public void ImageNameIsTheTargetFolderName()
        {
            var target = Path.Combine("backups", "MyBackup_1");
            var requestFile = Path.Combine(target, "MyBackup_1" + AppHelper.ScopeTaskFileExtPublish);

            Assert.Equal(requestFile, Path.Combine(target, target.GetCurComputerName()) + ".bsb");
            Assert.Equal("MyBackup_1", (target + Path.DirectorySeparatorChar).GetCurComputerName());
        }

        [Fact]
        public void MissingRowsGiveNull()
        {
            Assert.Null(Helper.GetBackupTaskAsync(999999).GetAwaiter().GetResult());
            Assert.Null(Helper.GetSystemTaskInfoAsync(999999).GetAwaiter().GetResult());
        }
    }
}
