/*
 * Shows a message window with an icon, a text, a primary button and an optional secondary button,
 * and reports which one closed it. Every static entry point calls PlaceWindow first, so the dialog
 * is owned by and centred on the main window when there is one, and each fills the named XAML
 * elements in the same way. The click handlers store the choice and close the window, and the
 * callers read it once ShowDialog returns. Any exception becomes Closed or false.
 * NotEqualsConverter, in the same file, turns a bound value into a bool that is true when it
 * differs from the converter parameter.
 */
namespace WindowsBackUp.Views
{
    using Media = System.Windows.Media;

    using System;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Data;

    public sealed partial class MessageDialog : Window
    {
        /// <summary>
        /// Stays Closed unless a button handler overwrites it, so closing the window any other way
        /// also reports Closed.
        /// </summary>
        private DialogChoice choice = DialogChoice.Closed;

        public MessageDialog()
        {
            InitializeComponent();
        }

        public static bool ShowConfirmation(string message, string primaryText, string secondaryText, Media::ImageSource icon)
        {
            try
            {
                // Secondary, Closed and a swallowed exception all count as refusal.
                return ShowModalResult(message, primaryText, secondaryText, icon) == DialogChoice.Primary;
            }
            catch
            {
            }
            return false;
        }

        /// <summary>
        /// Works on a dialog supplied by the caller instead of a new one; if ShowDialog throws for
        /// that instance, for example because it was already shown, the catch returns false.
        /// </summary>
        public static bool ShowOnWindow(string message, string primaryText, string secondaryText, Media::ImageSource icon, MessageDialog dialog)
        {
            try
            {
                PlaceWindow(dialog);
                dialog.IconImage.Source = icon;
                dialog.MessageText.Text = message;
                dialog.PrimaryButton.Content = primaryText;
                dialog.SecondaryButton.Content = secondaryText;
                // A null or empty secondary text hides that button, which leaves a one-button
                // dialog.
                dialog.SecondaryButton.Visibility = string.IsNullOrEmpty(secondaryText) ? Visibility.Collapsed : Visibility.Visible;
                dialog.ShowDialog();
                return dialog.choice == DialogChoice.Primary;
            }
            catch
            {
            }
            return false;
        }

        public static void ShowModeless(string message, string primaryText, string secondaryText, Media::ImageSource icon)
        {
            try
            {
                MessageDialog dialog = new MessageDialog();
                PlaceWindow(dialog);
                dialog.IconImage.Source = icon;
                dialog.MessageText.Text = message;
                dialog.PrimaryButton.Content = primaryText;
                dialog.SecondaryButton.Content = secondaryText;
                dialog.SecondaryButton.Visibility = string.IsNullOrEmpty(secondaryText) ? Visibility.Collapsed : Visibility.Visible;
                // Show returns at once, so no choice is reported to the caller; the buttons still
                // close the window.
                dialog.Show();
            }
            catch
            {
            }
        }

        public static DialogChoice ShowModalResult(string message, string primaryText, string secondaryText, Media::ImageSource icon)
        {
            try
            {
                MessageDialog dialog = new MessageDialog();
                PlaceWindow(dialog);
                dialog.IconImage.Source = icon;
                dialog.MessageText.Text = message;
                dialog.PrimaryButton.Content = primaryText;
                dialog.SecondaryButton.Content = secondaryText;
                dialog.SecondaryButton.Visibility = string.IsNullOrEmpty(secondaryText) ? Visibility.Collapsed : Visibility.Visible;
                dialog.ShowDialog();
                return dialog.choice;
            }
            catch
            {
                // A failure anywhere while building or showing the dialog reads the same as
                // dismissing it.
                return DialogChoice.Closed;
            }
        }

        private static void PlaceWindow(Window window)
        {
            try
            {
                // Comparing with window keeps the main window from being made its own owner, which
                // WPF rejects.
                if (Application.Current.MainWindow != null && Application.Current.MainWindow != window)
                {
                    window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    window.Owner = Application.Current.MainWindow;
                    return;
                }
                window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }
            catch
            {
                // If reading the main window or setting Owner throws, the dialog still opens,
                // centred on the screen.
                window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }
        }

        private void OnSecondaryClick(object sender, RoutedEventArgs e)
        {
            choice = DialogChoice.Secondary;
            Close();
        }

        private void OnCloseClick(object sender, RoutedEventArgs e)
        {
            choice = DialogChoice.Closed;
            Close();
        }

        private void OnPrimaryClick(object sender, RoutedEventArgs e)
        {
            choice = DialogChoice.Primary;
            Close();
        }
    }

    public sealed class NotEqualsConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null value or parameter leaves the binding target unchanged.
            if (value == null || parameter == null) { return Binding.DoNothing; }
            if (value.GetType() == parameter.GetType()) { return !value.Equals(parameter); }
            // XAML parameters usually arrive as strings, so the parameter is converted to the
            // value's type with the invariant culture: an int value 3 with parameter "3" becomes 3
            // == 3, so the result is false.
            return !value.Equals(value is Enum && parameter is string ? Enum.Parse(value.GetType(), (string)parameter) : System.Convert.ChangeType(parameter, value.GetType(), System.Globalization.CultureInfo.InvariantCulture));
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null || parameter == null) { return Binding.DoNothing; }
            // value must be a bool, or the cast throws; true writes nothing back, and only false
            // pushes the parameter into the source.
            if ((bool)value) { return Binding.DoNothing; }
            if (parameter.GetType() == targetType) { return parameter; }
            return System.Convert.ChangeType(parameter, targetType, System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
