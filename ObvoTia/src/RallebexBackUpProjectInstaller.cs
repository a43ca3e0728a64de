/*
 * RunInstaller makes install tools pick up this installer, which registers the service to run as
 * LocalSystem.
 */
using System.ComponentModel;
using System.Configuration.Install;
using System.ServiceProcess;

namespace ObvoTia;

[RunInstaller(true)]
public class RallebexBackUpProjectInstaller : Installer
{
    private IContainer components = null;
    private ServiceProcessInstaller rallebexBackupServiceProcessInstaller;
    private ServiceInstaller rallebexBackupServiceInstaller;

    public RallebexBackUpProjectInstaller()
    {
        InitializeComponent();
    }

    protected override void Dispose(bool disposing)
    {
        // 释放资源
        if (disposing && (components != null))
        {
            components.Dispose();
        }
        // 调用base.Dispose
        base.Dispose(disposing);
    }

    /// <summary>
    /// The name set here must equal the ServiceName in the designer code, or the installed entry
    /// will not match the running service. No start type is set, so the installer default applies.
    /// </summary>
    private void InitializeComponent()
    {
        rallebexBackupServiceProcessInstaller = new ServiceProcessInstaller();
        rallebexBackupServiceInstaller = new ServiceInstaller();

        // 
        // RallebexBackUpService_ServiceProcessInstaller
        // 
        rallebexBackupServiceProcessInstaller.Account = ServiceAccount.LocalSystem;
        rallebexBackupServiceProcessInstaller.Password = null;
        rallebexBackupServiceProcessInstaller.Username = null;
        // 
        // RallebexBackUpService_ServiceInstaller
        // 
        rallebexBackupServiceInstaller.ServiceName = "RallebexBackUpService";

        Installers.AddRange(new Installer[] { rallebexBackupServiceProcessInstaller, rallebexBackupServiceInstaller });
    }
}
