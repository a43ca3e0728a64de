namespace WindowsBackUp.Views
{
    public sealed class TrayIconControl : System.Windows.Controls.UserControl,
        System.Windows.Markup.IComponentConnector
    {
        internal TrayIconControl RootTrayControl;
        internal TS.MvvmLight.Common.Controls.NotifyIcon TrayIcon;
        bool contentLoaded;
        public TrayIconControl()
        {
            InitializeComponent();
        }
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        public
        void InitializeComponent()
        {
            if (contentLoaded)
            {
                return;
            }
            contentLoaded = true;
            System.Uri resourceLocater = new System.Uri(StringResources.eco(1380007292),
                System.UriKind.Relative);
            System.Windows.Application.LoadComponent(this, resourceLocater);
        }
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object
            target)
        {
            switch (connectionId)
            {
                case 1:
                    this.RootTrayControl = ((TrayIconControl)(target));
                    return;
                case 2:
                    this.TrayIcon = ((TS.MvvmLight.Common.Controls.NotifyIcon)(target));
                    return;
            }
            contentLoaded = true;
        }
    }
}
