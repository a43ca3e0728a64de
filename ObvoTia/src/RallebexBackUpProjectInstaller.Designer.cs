using System.ServiceProcess;

namespace ObvoTia
{
    partial class RallebexBackUpProjectInstaller
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.rallebexBackupServiceProcessInstaller = new ServiceProcessInstaller();
            this.rallebexBackupServiceInstaller = new ServiceInstaller();
            // 
            // serviceProcessInstaller1
            // 
            this.rallebexBackupServiceProcessInstaller.Account = ServiceAccount.LocalSystem;
            this.rallebexBackupServiceProcessInstaller.Password = null;
            this.rallebexBackupServiceProcessInstaller.Username = null;
            // 
            // serviceInstaller1
            // 
            this.rallebexBackupServiceInstaller.ServiceName = "RallebexBackUpService";
            // 
            // RallebexBackUpProjectInstaller
            // 
            this.Installers.AddRange(new System.Configuration.Install.Installer[] {
            this.rallebexBackupServiceProcessInstaller,
            this.rallebexBackupServiceInstaller});
        }

        #endregion

        private ServiceProcessInstaller rallebexBackupServiceProcessInstaller;
        private ServiceInstaller rallebexBackupServiceInstaller;
    }
}
