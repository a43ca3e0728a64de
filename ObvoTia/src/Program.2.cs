using System.ServiceProcess;

namespace ObvoTia
{
    static class Program
    {
        static void Main()
        {
            ServiceBase[] ServicesToRun = new ServiceBase[]
            {
                new RallebexBackUpService()
            };
            // Blocks until the service control manager stops the listed services.
            ServiceBase.Run(ServicesToRun);
        }
    }
}
