using System.Windows;
using System.Windows.Controls;

namespace WindowsBackUp.Views
{
    /// <summary>
    /// BackupPage.xaml 的交互逻辑
    /// </summary>
    public sealed partial class BackupPage : Page
    {
        /// <summary>
        /// This page has no content or logic beyond loading its XAML.
        /// </summary>
        public BackupPage()
        {
            InitializeComponent();
        }
    }
}
