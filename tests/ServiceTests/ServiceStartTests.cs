using System.Linq;
using System.ServiceProcess;
using ObvoTia;
using Xunit;

namespace ServiceTests
{
    public class ServiceStartTests
    {
        [Fact]
        public void ServiceRegistersUnderItsName()
        {
            using (var service = new RallebexBackUpService())
            {
                Assert.Equal("RallebexBackUpService", service.ServiceName);
            }
            var installer = new RallebexBackUpProjectInstaller();
            var serviceInstaller = installer.Installers.OfType<ServiceInstaller>().Single();
            Assert.Equal("RallebexBackUpService", serviceInstaller.ServiceName);
        }
    }
}
