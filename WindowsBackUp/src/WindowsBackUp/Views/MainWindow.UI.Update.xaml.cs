using System;
using System.Windows;
using System.Windows.Controls;

namespace WindowsBackUp.Views
{
    public sealed partial class InfoWindow : Window
    {
        /// <summary>
        /// The window creates its own StartupSettingsViewModel and closes when that view model
        /// raises its close request.
        /// </summary>
        public InfoWindow()
        {
            InitializeComponent();

            var viewModel = new StartupSettingsViewModel();
            DataContext = viewModel;
            viewModel.AddClosedHandler(ViewModel_CloseRequested);
        }

        private void ViewModel_CloseRequested(object sender, EventArgs e)
        {
            Close();
        }
    }
}
