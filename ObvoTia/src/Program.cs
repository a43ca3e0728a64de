/*
 * Entry point that hands one service instance to ServiceBase.Run, which blocks until the service
 * stops.
 */
using System.ServiceProcess;

namespace ObvoTia;

internal static class Program
{
    private static void Main()
    {
        ServiceBase[] ServicesToRun = new ServiceBase[]
        {
            new RallebexBackUpService()
        };

        ServiceBase.Run(ServicesToRun); 
    }
}
