namespace WindowsBackUp.Views
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;

    public sealed partial class NotificationDialog : Window
    {
        /// <summary>
        /// Set only by the confirm button. The dismiss and secondary buttons both close with it
        /// left false.
        /// </summary>
        private bool confirmed;

        public NotificationDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Modal. It returns true only when confirm closed the dialog; any other close, or an
        /// exception, returns false. A null or empty secondaryText hides the secondary button.
        /// </summary>
        public static bool ShowConfirmDialog(string message, string confirmText, string secondaryText, ImageSource icon)
        {
            try
            {
                NotificationDialog window = new NotificationDialog();
                PositionWindow(window);
                window.IconImage.Source = icon;
                window.MessageText.Text = message;
                window.ConfirmButton.Content = confirmText;
                window.SecondaryButton.Content = secondaryText;
                Visibility visibility = string.IsNullOrEmpty(secondaryText) ? Visibility.Collapsed : Visibility.Visible;
                window.SecondaryButton.Visibility = visibility;
                window.ShowDialog();
                return window.confirmed;
            }
            catch
            {
            }
            return false;
        }

        /// <summary>
        /// Shows a dialog supplied by the caller. A window that has already been closed cannot be
        /// shown again; that throws here and is reported as false.
        /// </summary>
        public static bool ShowConfirmDialogOwned(string message, string confirmText, string secondaryText, ImageSource icon, NotificationDialog dialog)
        {
            try
            {
                PositionWindow(dialog);
                dialog.IconImage.Source = icon;
                dialog.MessageText.Text = message;
                dialog.ConfirmButton.Content = confirmText;
                dialog.SecondaryButton.Content = secondaryText;
                Visibility visibility = string.IsNullOrEmpty(secondaryText) ? Visibility.Collapsed : Visibility.Visible;
                dialog.SecondaryButton.Visibility = visibility;
                dialog.ShowDialog();
                return dialog.confirmed;
            }
            catch
            {
            }
            return false;
        }

        /// <summary>
        /// Non-modal. It returns at once and reports no result, so confirm and close only dismiss
        /// the window.
        /// </summary>
        public static void ShowNotification(string message, string confirmText, string secondaryText, ImageSource icon)
        {
            try
            {
                NotificationDialog element = new NotificationDialog();
                PositionWindow(element);
                element.IconImage.Source = icon;
                element.MessageText.Text = message;
                element.ConfirmButton.Content = confirmText;
                element.SecondaryButton.Content = secondaryText;
                Visibility visibility = string.IsNullOrEmpty(secondaryText) ? Visibility.Collapsed : Visibility.Visible;
                element.SecondaryButton.Visibility = visibility;
                element.Show();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Same rule as the message box: centre over the main window as owner, otherwise centre on
        /// screen.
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

        /// <summary>
        /// Shared by the top dismiss button and the secondary button.
        /// </summary>
        private void OnCloseClick(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void OnConfirmClick(object sender, RoutedEventArgs e)
        {
            confirmed = true;
            Close();
        }
    }
}
