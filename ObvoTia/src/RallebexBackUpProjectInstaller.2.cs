using System.ComponentModel;
using System.Configuration.Install;
using System.ServiceProcess;

namespace ObvoTia
{
    [RunInstaller(true)]
    public partial class RallebexBackUpProjectInstaller : Installer
    {
        /// <summary>
        /// installutil finds this through RunInstaller(true) and installs the service under
        /// LocalSystem.
        /// </summary>
        public RallebexBackUpProjectInstaller()
        {
            InitializeComponent();
        }
    }
}
