using System.Windows.Controls;

namespace WindowsBackUp.Views;

/// <summary>
/// PlaceholderPage.xaml 的交互逻辑
/// </summary>
public sealed partial class PlaceholderPage : Page {
    /// <summary>
    /// The page has no content; the constructor only loads the empty XAML.
    /// </summary>
    public PlaceholderPage() {
        InitializeComponent();
    }
}
