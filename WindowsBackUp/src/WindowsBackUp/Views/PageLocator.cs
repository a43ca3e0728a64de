/*
 * The page locator: one view model per screen of the main window, read from the application
 * resources. MainViewModel reads it as WindowsBackUp.Views.MainViewModel, ScheduledTaskRunner and
 * RestoreViewModel as RestoreResources; App registers one RestoreResources under each key they read.
 * Each page view model is created on its first read and kept.
 */
namespace WindowsBackUp.Views
{
    public class MainViewModel
    {
        private BackupMenuViewModel backupMainNull;
        private BackupViewModel createBackup;
        private BackupViewModel2 backupTaskList;
        private RestoreViewModel backupRestoreAllType;
        private SystemRestoreViewModel systemBackupRestorePE;
        private BackupArchiveManageViewModel backupArchiveManage;
        private RescueUsbViewModel makeRescueUSB;

        /// <summary>
        /// MainWindowViewType.MainWindow with no saved task.
        /// </summary>
        public BackupMenuViewModel BackupMainNull => backupMainNull ?? (backupMainNull = new BackupMenuViewModel());

        public BackupViewModel CreateBackup => createBackup ?? (createBackup = new BackupViewModel());

        public BackupViewModel2 BackupTaskList => backupTaskList ?? (backupTaskList = new BackupViewModel2());

        public RestoreViewModel BackupRestoreAllType => backupRestoreAllType ?? (backupRestoreAllType = new RestoreViewModel());

        public SystemRestoreViewModel SystemBackupRestorePE => systemBackupRestorePE ?? (systemBackupRestorePE = new SystemRestoreViewModel());

        public BackupArchiveManageViewModel BackupArchiveManage => backupArchiveManage ?? (backupArchiveManage = new BackupArchiveManageViewModel());

        /// <summary>
        /// MainWindowViewType.MakeRescueUSBPage.
        /// </summary>
        public RescueUsbViewModel MakeRescueUSB => makeRescueUSB ?? (makeRescueUSB = new RescueUsbViewModel());
    }

    public sealed class RestoreResources : MainViewModel
    {
        private RestoreViewModel2 fileRestoreWorkspace;

        /// <summary>
        /// The main window's view model (its DataContext).
        /// </summary>
        public global::MainViewModel Main { get; } = new global::MainViewModel();

        public RestoreViewModel2 FileRestoreWorkspace => fileRestoreWorkspace ?? (fileRestoreWorkspace = new RestoreViewModel2());
    }
}
