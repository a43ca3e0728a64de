using System.Windows;

namespace WindowsBackUp.Views
{
	/// <summary>
	/// LogOutWindow.xaml 的交互逻辑
	/// </summary>
	public partial class ChoiceDialog : Window
	{
		public ChoiceDialog()
		{
			InitializeComponent();
		}

		private void OnCancelClick(object sender, RoutedEventArgs e)
		{
			// Setting DialogResult needs the window shown with ShowDialog, otherwise it throws.
			// The close button also maps here.
			DialogResult = false;
			Close();
		}

		private void OnConfirmClick(object sender, RoutedEventArgs e)
		{
			DialogResult = true;
			Close();
		}
	}
}
