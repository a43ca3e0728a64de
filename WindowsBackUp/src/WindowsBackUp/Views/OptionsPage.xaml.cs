/*
 * Code-behind for the settings page; it only loads the XAML holding the language selector and the
 * option check box.
 */
namespace WindowsBackUp.Views
{
    using System.Windows.Controls;

    /// <summary>
    /// 包含系统的一些设置.xaml 的交互逻辑
    /// </summary>
    public sealed partial class OptionsPage : Page
    {
        public OptionsPage()
        {
            InitializeComponent();
        }
    }
}
