using ObvoTia.Servers;
using ObvoTia.Helpers;
using System.Threading.Tasks;
using System.ServiceProcess;
using System.Configuration.Install;

namespace ObvoTia
{
    public partial class RallebexBackUpService : ServiceBase
    {
        public RallebexBackUpService()
        {
            InitializeComponent();
        }
        protected override void OnStart(string[] args)
        {
            LoggerHelper.Info("==================================== Win Backup Service Start ====================================");
            // Runs on a pool thread so OnStart returns at once to the service control manager
            // instead of waiting for timer setup.
            Task.Run(() => {
                WindowsBackUpPlanTaskServer.Instance.Start();
                AutoClearAnomalyDataClearServer.Instance.StartTimer();
            });
        }
        protected override void OnStop()
        {
            // Stop sets the flag a running plan check tests between steps.
            WindowsBackUpPlanTaskServer.Instance.Stop();
            AutoClearAnomalyDataClearServer.Instance.Dispose();
            LoggerHelper.Info("==================================== Win Backup Service Stop ====================================");
        }
    }
}
