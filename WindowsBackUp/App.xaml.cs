/*
 * The client's start. Before the first window it loads the language, hands the updater library its
 * logger, opens the task database and registers the page locator under each key the code reads it
 * by. The main window then gets the locator's MainViewModel as its DataContext; the rest of the
 * start-up (disk scan, command pipe host, feedback, registration, and the pipe server that receives
 * the service's due task ids) runs in MainViewModel when the window has loaded.
 */
using System.Reflection;
using System.Windows;
using WindowsBackUp.Manager;
using WindowsBackUp.Views;

// Read by WindowsBackUp.Views.AppInfo's static constructor (the project generates no assembly info).
[assembly: AssemblyTitle("telriRel Windows Backup")]
[assembly: AssemblyTrademark("telriRel")]
[assembly: AssemblyCopyright("Copyright © telriRel")]

namespace WindowsBackUp
{
    public partial class App : Application
    {
        /// <summary>
        /// The key MainViewModel reads the page locator by; MainWindow3's page host reads it too.
        /// </summary>
        public static readonly object LocatorKey = ExecutionGuard.GetString(249312118);

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            _ = LanguageManager.Instance;
            UpdateHelper.InitializeLogging();
            _ = BackupDataAccessHelper.Instance;

            RestoreResources locator = new RestoreResources();
            Resources[LocatorKey] = locator;
            Resources[StringResources.Get(1380033611)] = locator;
            Resources[WorkSpace.NavigationID_FileRestore] = locator;

            MainWindow3 window = new MainWindow3();
            window.DataContext = locator.Main;
            MainWindow = window;
            window.Show();
        }

        protected override void OnExit(ExitEventArgs e)
        {
            PipeServer.GetInstance().Dispose();
            ScheduledTaskRunner.ShutdownIfCreated();
            base.OnExit(e);
        }
    }
}
