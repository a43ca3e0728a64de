namespace WindowsBackUp.Views
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;

    public sealed partial class MessageBoxWindow : Window
    {
        private bool confirmed;

        public MessageBoxWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Shows a modal box. It returns true only when the confirm button closed it; closing any
        /// other way, or any exception, gives false. A null or empty cancelText hides the cancel
        /// button.
        /// </summary>
        public static bool ShowMessageBox(string title, string message, string confirmText, string cancelText, ImageSource icon)
        {
            try
            {
                MessageBoxWindow window = new MessageBoxWindow();
                // Owner and startup location must be set before the window is shown.
                PositionWindow(window);
                window.IconImage.Source = icon;
                window.TitleText.Text = title;
                window.MessageText.Text = message;
                window.ConfirmButton.Content = confirmText;
                window.CancelButton.Content = cancelText;
                Visibility visibility = string.IsNullOrEmpty(cancelText) ? Visibility.Collapsed : Visibility.Visible;
                window.CancelButton.Visibility = visibility;
                window.ShowDialog();
                return window.confirmed;
            }
            catch
            {
            }
            return false;
        }

        /// <summary>
        /// Centres the window over the main window and makes the main window its owner. It centres
        /// on screen instead when there is no main window, when the window is the main window, or
        /// when setting the owner throws.
        /// </summary>
        private static void PositionWindow(Window window)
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

        private void OnCancelClick(object sender, RoutedEventArgs e)
        {
            confirmed = false;
            Close();
        }

        private void OnConfirmClick(object sender, RoutedEventArgs e)
        {
            confirmed = true;
            Close();
        }
    }
}
