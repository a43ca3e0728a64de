using System.Windows.Controls;

namespace WindowsBackUp.Views;

/// <summary>
/// DelegatePage.xaml 的交互逻辑
/// </summary>
public sealed partial class DelegatePage : Page {
    /// <summary>
    /// The page has no content; the constructor only loads the empty XAML.
    /// </summary>
    public DelegatePage() {
        InitializeComponent();
    }
}
