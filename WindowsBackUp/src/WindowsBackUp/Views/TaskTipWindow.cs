namespace WindowsBackUp.Views
{
    public sealed class TaskTipWindow : System.Windows.Window,
        System.Windows.Markup.IComponentConnector
    {
        string backupName = StringResources.eco(1379995234);
        public string BackupName
        {
            get
            {
                return this.backupName;
            }
            set
            {
                this.backupName = value;
            }
        }
        WindowsBackUp.Models.Enums.TaskTipEnum taskTipType;
        public WindowsBackUp.Models.Enums.TaskTipEnum TaskTipType
        {
            get
            {
                return this.taskTipType;
            }
            set
            {
                this.taskTipType = value;
            }
        }
        internal System.Windows.Controls.Button CloseButton;
        internal System.Windows.Controls.Button DetailButton;
        bool contentLoaded;
        public TaskTipWindow()
        {
            InitializeComponent();
        }
        void OnCloseClick(object sender, System.Windows.RoutedEventArgs e)
        {
            this.Close();
        }
        void OnDetailClick(object sender, System.Windows.RoutedEventArgs e)
        {
            TS.MvvmLight.Messaging.Messenger
                .Default.Send<WindowsBackUp.Models.Enums.MsgType>(WindowsBackUp.Models.Enums.MsgType.CheckDetail, WindowsBackUp.Models.Enums.MsgType.CheckDetail);
            this.Close();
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
            System.Uri resourceLocater = new System.Uri(StringResources.eco(1379995153),
                System.UriKind.Relative);
            System.Windows.Application.LoadComponent(this, resourceLocater);
        }
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        internal System.Delegate CreateEventDelegate(System.Type type, string name)
        {
            System.Delegate result =
                System.Delegate.CreateDelegate(type, this, name);
            return result;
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
                    this.CloseButton = ((System.Windows.Controls.Button)(target));
                    this.CloseButton.Click += OnCloseClick;
                    return;
                case 2:
                    this.DetailButton = ((System.Windows.Controls.Button)(target));
                    this.DetailButton.Click += OnDetailClick;
                    return;
            }
            contentLoaded = true;
        }
    }
}
