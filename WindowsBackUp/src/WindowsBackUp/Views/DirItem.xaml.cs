using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Input;

namespace WindowsBackUp.Views
{
	/// <summary>
	/// DirItem.xaml 的交互逻辑
	/// </summary>
	public partial class FolderPathPicker : System.Windows.Controls.UserControl
	{

		#region - Events -
		/// <summary>
		/// Private, so outside code subscribes only through AddPathSelectedHandler and
		/// RemovePathSelectedHandler.
		/// </summary>
		private event System.EventHandler<string> PathSelected; // 声明一个事件
		#endregion - Events -

		#region - Constructors -
		public FolderPathPicker()
		{
			InitializeComponent();
		}
		#endregion - Constructors -

		#region - Properties -
		public static readonly DependencyProperty SelectedPathProperty = DependencyProperty.Register(
		   "SelectedPath", typeof(string), typeof(FolderPathPicker),
			new PropertyMetadata(string.Empty, OnSelectedPathChanged));
		public static readonly DependencyProperty WatermarkProperty = DependencyProperty.Register(
		   "Watermark", typeof(string), typeof(FolderPathPicker),
			new PropertyMetadata("经常用于输入搜索内容"));
		public static readonly DependencyProperty FolderSelectCommandProperty = DependencyProperty.Register(
		   "FolderSelectCommand", typeof(ICommand), typeof(FolderPathPicker));
		public string SelectedPath
		{
			get
			{
				return (string)GetValue(SelectedPathProperty);
			}
			set
			{
				SetValue(SelectedPathProperty, value);
			}
		}
		public string Watermark
		{
			get
			{
				return (string)GetValue(WatermarkProperty);
			}
			set
			{
				SetValue(WatermarkProperty, value);
			}
		}
		public ICommand FolderSelectCommand
		{
			get
			{
				return (ICommand)GetValue(FolderSelectCommandProperty);
			}
			set
			{
				SetValue(FolderSelectCommandProperty, value);
			}
		}
		#endregion - Properties -

		#region - Event Handlers -
		public void AddPathSelectedHandler(System.EventHandler<string> handler) // 事件的订阅方法
		{
			PathSelected += handler;
		}

		public void RemovePathSelectedHandler(System.EventHandler<string> handler) // 事件的取消方法
		{
			PathSelected -= handler;
		}
		/// <summary>
		///监控属性变化
		/// </summary>
		private static void OnSelectedPathChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			// Raised on every change of SelectedPath, whether it comes from a binding, code or the
			// folder dialog, with the new path as argument.
			FolderPathPicker picker = d as FolderPathPicker;
			if (picker != null)
			{
				picker.UpdateWatermark();
				var handler = picker.PathSelected;
				handler?.Invoke(picker, e.NewValue as string);
			}
		}
		private void UpdateWatermark() //这里是对属性变化作出反映的方法
		{
			// Guards calls that arrive before the named elements are connected.
			if (watermarkText != null)
			{
				watermarkText.Visibility = string.IsNullOrEmpty(SelectedPath) ? Visibility.Visible : Visibility.Collapsed;
			}
		}
		/// <summary>
		/// 选择文件夹
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnBrowseButtonClick(object sender, RoutedEventArgs e)
		{
			// A bound command takes over browsing completely. The built-in folder dialog is used
			// only when there is no command or it cannot execute.
			if (FolderSelectCommand != null && FolderSelectCommand.CanExecute(null))
				FolderSelectCommand.Execute(null);
			else
			{
				using (FolderBrowserDialog dialog = new FolderBrowserDialog
				{
					Description = "请选择“需要备份”的文件夹",
					ShowNewFolderButton = true
				})
				{
					// Opens at the current path when one is set. Cancelling leaves SelectedPath
					// unchanged.
					if (!string.IsNullOrEmpty(SelectedPath))
					{
						dialog.SelectedPath = SelectedPath;
					}
					if (dialog.ShowDialog() == DialogResult.OK)
					{
						SelectedPath = dialog.SelectedPath;
					}
				}
			}
		}
		#endregion - Event Handlers -

		#region - Overrides -
		/// <summary>
		/// The empty default never fires the change callback, so the watermark is synced here for
		/// the initial state.
		/// </summary>
		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();
			UpdateWatermark();
		}

		#endregion - Overrides -
	}
}
