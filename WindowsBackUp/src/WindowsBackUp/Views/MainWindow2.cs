namespace WindowsBackUp.Views
{
    public sealed class MainWindow2 : System.Windows.Window,
        System.Windows.Markup.IComponentConnector
    {
        internal MainWindow2 RootWindow;
        internal System.Windows.Controls.Grid RootGrid;
        internal System.Windows.Controls.Border ToolbarBorder;
        internal System.Windows.Controls.Primitives.ToggleButton ToolbarToggle;
        internal System.Windows.Controls.Button FirstRowButtonA;
        internal System.Windows.Controls.Button FirstRowButtonB;
        internal System.Windows.Controls.Button FirstRowButtonC;
        internal System.Windows.Controls.Border FirstRowBorder;
        internal System.Windows.Controls.Button SecondRowButtonA;
        internal System.Windows.Controls.Button SecondRowButtonB;
        internal System.Windows.Controls.Button SecondRowButtonC;
        internal System.Windows.Controls.Border SecondRowBorder;
        internal System.Windows.Controls.Button ThirdRowButtonA;
        internal System.Windows.Controls.Button ThirdRowButtonB;
        internal System.Windows.Controls.Button ThirdRowButtonC;
        internal System.Windows.Controls.Border ThirdRowBorder;
        internal System.Windows.Controls.ContentControl ContentHost;
        bool contentLoaded;
        public MainWindow2()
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
            System.Uri resourceLocater = new System.Uri(StringResources.eco(1379951501),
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
                    this.RootWindow = ((MainWindow2)(target));
                    return;
                case 2:
                    this.RootGrid = ((System.Windows.Controls.Grid)(target));
                    return;
                case 3:
                    this.ToolbarBorder = ((System.Windows.Controls.Border)(target));
                    return;
                case 4:
                    this.ToolbarToggle = ((System.Windows.Controls.Primitives.ToggleButton)(target));
                    return;
                case 5:
                    this.FirstRowButtonA = ((System.Windows.Controls.Button)(target));
                    return;
                case 6:
                    this.FirstRowButtonB = ((System.Windows.Controls.Button)(target));
                    return;
                case 7:
                    this.FirstRowButtonC = ((System.Windows.Controls.Button)(target));
                    return;
                case 8:
                    this.FirstRowBorder = ((System.Windows.Controls.Border)(target));
                    return;
                case 9:
                    this.SecondRowButtonA = ((System.Windows.Controls.Button)(target));
                    return;
                case 10:
                    this.SecondRowButtonB = ((System.Windows.Controls.Button)(target));
                    return;
                case 11:
                    this.SecondRowButtonC = ((System.Windows.Controls.Button)(target));
                    return;
                case 12:
                    this.SecondRowBorder = ((System.Windows.Controls.Border)(target));
                    return;
                case 13:
                    this.ThirdRowButtonA = ((System.Windows.Controls.Button)(target));
                    return;
                case 14:
                    this.ThirdRowButtonB = ((System.Windows.Controls.Button)(target));
                    return;
                case 15:
                    this.ThirdRowButtonC = ((System.Windows.Controls.Button)(target));
                    return;
                case 16:
                    this.ThirdRowBorder = ((System.Windows.Controls.Border)(target));
                    return;
                case 17:
                    this.ContentHost = ((System.Windows.Controls.ContentControl)(target));
                    return;
            }
            contentLoaded = true;
        }
    }
}
