using System.Windows.Controls;

namespace WindowsBackUp.Views
{
    /// <summary>
    /// RoundProgress.xaml 的交互逻辑
    /// </summary>
    public sealed partial class BackUpPage : Page
    {
        /// <summary>
        /// Page whose only content is the ContentBorder declared in markup.
        /// </summary>
        public BackUpPage()
        {
            InitializeComponent();
        }
    }
}
