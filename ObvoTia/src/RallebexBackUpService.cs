/*
 * Hosts the two background workers in a Windows service: OnStart starts the plan-check timer and
 * the cleanup timer on a pool thread, and OnStop halts the plan server and then disposes the
 * cleanup server.
 */
using System.ServiceProcess;
using System.Threading.Tasks;
using ObvoTia.Helpers;
using ObvoTia.Servers;

namespace ObvoTia;

public partial class RallebexBackUpService : ServiceBase
{
    public RallebexBackUpService()
    {
        InitializeComponent();
    }

    protected override void OnStart(string[] args)
    {
        LoggerHelper.Info("==================================== Win Backup Service Start ====================================");

        // This runs off the service thread, so OnStart returns before either singleton is built.
        Task.Run(() =>
        {
            WindowsBackUpPlanTaskServer.Instance.Start();
            AutoClearAnomalyDataClearServer.Instance.StartTimer();
        });
    }

    protected override void OnStop()
    {
        WindowsBackUpPlanTaskServer.Instance.Stop();
        AutoClearAnomalyDataClearServer.Instance.Dispose();
        LoggerHelper.Info("==================================== Win Backup Service Stop ====================================");
    }
}
