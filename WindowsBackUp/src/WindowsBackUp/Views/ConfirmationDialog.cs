using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace WindowsBackUp.Views
{
    public sealed class ConfirmationDialog : Window, IComponentConnector
    {
        internal TextBlock MessageText;

        internal Button ConfirmButton;

        internal Button DeclineButton;

        private bool contentLoaded;

        private DialogChoice result = DialogChoice.Closed;

        public ConfirmationDialog()
        {
            this.InitializeComponent();
        }

        public static bool IsDeclinedInDialog(string message, string declineText, string confirmText)
        {
            return ConfirmationDialog.ShowConfirmation(message, declineText, confirmText) == DialogChoice.Declined;
        }

        public static DialogChoice ShowConfirmation(string message, string declineText, string confirmText)
        {
            ConfirmationDialog dialog = new ConfirmationDialog();
            if (Application.Current.MainWindow != null && Application.Current.MainWindow != dialog)
            {
                dialog.Owner = Application.Current.MainWindow;
            }
            else
            {
                dialog.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }
            dialog.MessageText.Text = message;
            dialog.DeclineButton.Content = declineText;
            dialog.ConfirmButton.Content = confirmText;
            dialog.ShowDialog();
            return dialog.result;
        }

        private void OnConfirmClick(object sender, RoutedEventArgs e)
        {
            this.result = DialogChoice.Confirmed;
            base.Close();
        }

        private void OnCloseClick(object sender, RoutedEventArgs e)
        {
            this.result = DialogChoice.Closed;
            base.Close();
        }

        private void OnDeclineClick(object sender, RoutedEventArgs e)
        {
            this.result = DialogChoice.Declined;
            base.Close();
        }

        [DebuggerNonUserCode]
        [GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent()
        {
            bool loaded = this.contentLoaded;
            if (!loaded)
            {
                this.contentLoaded = true;
                Uri resourceLocator = new Uri("/BJCPY;component/umnh.lm.xaml", UriKind.Relative);
                Application.LoadComponent(this, resourceLocator);
            }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        internal Delegate CreateHandlerDelegate(Type delegateType, string handler)
        {
            return Delegate.CreateDelegate(delegateType, this, handler);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        void IComponentConnector.Connect(int connectionId, object target)
        {
            switch (connectionId)
            {
                case 1:
                    ((Button)target).Click += new RoutedEventHandler(this.OnCloseClick);
                    break;
                case 2:
                    this.MessageText = (TextBlock)target;
                    break;
                case 3:
                    this.ConfirmButton = (Button)target;
                    this.ConfirmButton.Click += this.OnConfirmClick;
                    break;
                case 4:
                    this.DeclineButton = (Button)target;
                    this.DeclineButton.Click += this.OnDeclineClick;
                    break;
                default:
                    this.contentLoaded = true;
                    break;
            }
        }
    }
}
