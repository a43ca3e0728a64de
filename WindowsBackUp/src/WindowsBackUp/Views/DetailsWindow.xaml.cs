namespace WindowsBackUp.Views
{
    using System;
    using System.Windows;

    public sealed partial class DetailsWindow : Window
    {
        public DetailsWindow(long taskId, bool isEdit)
        {
            InitializeComponent();
            BackupPlanDialogViewModel viewModel = new BackupPlanDialogViewModel(taskId, isEdit);
            DataContext = viewModel;
            // The view model asks for closing through this handler, so the window closes when the
            // plan dialog finishes.
            viewModel.AddCloseHandler(new EventHandler(OnCloseRequested));
        }

        private void OnCloseRequested(object sender, EventArgs e)
        {
            // DialogService.ShowCommonDialog reads the result from Tag once the window has closed.
            Tag = ((BackupPlanDialogViewModel)sender).Result;
            Close();
        }
    }
}
