using System;
using System.Windows;
using System.Windows.Controls;

namespace WindowsBackUp.Views
{
	public sealed partial class MessageWindow : Window
	{
        /// <summary>
        /// The title and message flag go straight to ImportDialogViewModel, and the window closes
        /// when that view model requests cancel.
        /// </summary>
        public MessageWindow(string title,bool message=false)
		{
			this.InitializeComponent();
            var viewModel = new ImportDialogViewModel(title,message);
			this.DataContext = viewModel;
            viewModel.AddCancelRequested(ViewModel_CancelRequested);
        }

		private void ViewModel_CancelRequested(object sender, EventArgs e)
		{
			// DialogService.ShowCustomDialog reads the result from Tag once the window has closed.
			base.Tag = ((ImportDialogViewModel)sender).DataDialogResult;
			base.Close();
		}
    }
}
