using System.Windows;
using System.Windows.Media;

namespace WindowsBackUp.Views
{
	/// <summary>
	/// MessageBoxWindow.xaml 的交互逻辑
	/// </summary>
	public partial class ConfirmDialog : Window
	{
		/// <summary>
		/// 标识是否确定选项
		/// </summary>
		bool result = false;

		/// <summary>
		/// Static, so every instance shares it. Show sets it before ShowDialog, and the click
		/// handlers read it to map each button to the result.
		/// </summary>
		static bool confirmOnPrimary = true;

		public ConfirmDialog()
		{
			InitializeComponent();
		}

		/// <summary>
		/// 提供一个静态的弹出窗口
		/// </summary>
		/// <param name="title">标题</param>
		/// <param name="message">消息</param>
		/// <param name="primaryText">确定</param>
		/// <param name="secondaryText">取消</param>
		/// <returns>返回的信息是用户是否确定</returns>
		public static bool Show(string title, string message, string primaryText, string secondaryText, ImageSource icon, bool primaryConfirms, bool limitWidth, double width, double maxTextWidth)
		{
			// Any exception while building or showing the dialog returns false, the same as
			// cancelling.
			try
			{
				ConfirmDialog dialog = (new ConfirmDialog());
				{
					CenterToOwner(dialog);//弹窗处理
					if (limitWidth)
					{
						dialog.contentPanel.Width = width;
						dialog.titleText.MaxWidth = maxTextWidth;
						dialog.messageText.MaxWidth = maxTextWidth;
					}
					dialog.iconImage.Source = icon;
					dialog.titleText.Text = title;
					dialog.messageText.Text = message;
					dialog.primaryButton.Content = primaryText;
					dialog.secondaryButton.Content = secondaryText;
					dialog.secondaryButton.Visibility = (string.IsNullOrEmpty(secondaryText)) ? Visibility.Collapsed : Visibility.Visible;
					// When false the roles swap: primary returns false, secondary returns true,
					// and the two button styles are exchanged.
					confirmOnPrimary = primaryConfirms;
					if (!primaryConfirms)
					{
						dialog.primaryButton.Style = (Style)Application.Current.TryFindResource("ButtonStyle1");
						dialog.secondaryButton.Style = (Style)Application.Current.TryFindResource("ButtonStyle");
					}
				}
				dialog.ShowDialog();
				// result stays false when the window is closed without a button, for example by
				// Alt+F4.
				return dialog.result;
			}
			catch
			{
			}
			return false;
		}

		/// <summary>
		/// A window cannot own itself, so the owner is set only when a main window exists and is
		/// not this window. Otherwise, or on any error, the window centres on the screen.
		/// </summary>
		static void CenterToOwner(Window window)
		{
			try
			{
				if (Application.Current.MainWindow != null)
				{
					if (Application.Current.MainWindow != window)
					{
						window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
						window.Owner = Application.Current.MainWindow;
					}
					else
					{
						window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
					}
				}
				else
				{
					window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
				}
			}
			catch
			{
				window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
			}
		}

		/// <summary>
		/// 取消
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnSecondaryButtonClick(object sender, RoutedEventArgs e)
		{
			if (confirmOnPrimary)
			{
				result = false;
			}
			else
			{
				result = true;
			}
			Close();
		}

		/// <summary>
		/// 关闭
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnCloseButtonClick(object sender, RoutedEventArgs e)
		{
			// Closing here always counts as not confirmed, whatever primaryConfirms says.
			result = false;
			Close();
		}

		private void OnPrimaryButtonClick(object sender, RoutedEventArgs e)
		{
			if (confirmOnPrimary)
			{
				result = true;
			}
			else
			{
				result = false;
			}
			Close();
		}
	}
}
