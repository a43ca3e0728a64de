namespace WindowsBackUp.Views
{
    public sealed class InfoPage : System.Windows.Controls.Page,
        System.Windows.Markup.IComponentConnector
    {
        internal System.Windows.Controls.Border ContentBorder;
        bool contentLoaded;
        public InfoPage()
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
            System.Uri resourceLocater = new
                System.Uri(StringResources.eco(1379951424),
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
                    this.ContentBorder = ((System.Windows.Controls.Border)(target));
                    return;
            }
            contentLoaded = true;
        }
    }
}
