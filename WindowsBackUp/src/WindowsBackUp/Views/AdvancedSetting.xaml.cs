using System.Windows;
using System.Windows.Controls;

namespace WindowsBackUp.Views
{
	/// <summary>
	/// AdvancedSetting.xaml 的交互逻辑
	/// </summary>
	public partial class PlanSettingsPage : Page
	{
		/// <summary>
		/// Only loads the XAML. No code here sets the plan type or enabled state.
		/// </summary>
		public PlanSettingsPage()
		{
			InitializeComponent();
		}
	}
}
