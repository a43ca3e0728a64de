using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace WindowsBackUp.Views
{
    /// <summary>
    ///     消息窗口
    /// </summary>
    public sealed class ItemListDialog : Window, System.Windows.Markup.IComponentConnector
    {
        internal System.Windows.Controls.TextBlock MessageText;

        internal System.Windows.Controls.ItemsControl ItemsList;

        private bool contentLoaded;

        private ItemListDialog()
        {
            InitializeComponent();
        }

        public static void ShowItems(IEnumerable<BackupCreationViewModel.FileBackupSource> data, string content)
        {
            var messageBox = new ItemListDialog();
            if (Application.Current != null && Application.Current.MainWindow != null &&
                Application.Current.MainWindow != messageBox)
            {
                messageBox.Owner = Application.Current.MainWindow;
            }
            else
            {
                messageBox.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }

            messageBox.MessageText.Text = content;
            messageBox.ItemsList.ItemsSource = data.Where(x => !string.IsNullOrEmpty(x.Name))
                .Select(x => new FileItem(x.Name, x.FullPath, false)).ToList();

            messageBox.ShowDialog();
        }

        public static void ShowItems(IEnumerable<string> data, string content)
        {
            var messageBox = new ItemListDialog();
            if (Application.Current != null && Application.Current.MainWindow != null &&
                Application.Current.MainWindow != messageBox)
            {
                messageBox.Owner = Application.Current.MainWindow;
            }
            else
            {
                messageBox.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }

            messageBox.MessageText.Text = content;
            messageBox.ItemsList.ItemsSource = (data ?? Enumerable.Empty<string>())
                .Where(x => !string.IsNullOrEmpty(x))
                .Select(x => new FileItem(x, x, x.StartsWith(StringResources.eco(1379991810))))
                .ToList();
            messageBox.ShowDialog();
        }

        private void OnCloseButtonClick(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        ///     InitializeComponent
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent()
        {
            if (contentLoaded)
            {
                return;
            }

            contentLoaded = true;
            var resourceLocater =
                new System.Uri(StringResources.eco(1379992523),
                    System.UriKind.Relative);

            System.Windows.Application.LoadComponent(this, resourceLocater);
        }

        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        internal System.Delegate CreateHandlerDelegate
            (System.Type delegateType, string handler)
        {
            return System.Delegate.CreateDelegate(delegateType, this, handler);
        }

        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [System.ComponentModel.EditorBrowsableAttribute(
            System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target)
        {
            switch (connectionId)
            {
                case 1:
                    MessageText = (System.Windows.Controls.TextBlock) target;
                    break;
                case 2:
                    ((System.Windows.Controls.Button) target).Click += OnCloseButtonClick;
                    break;
                case 3:
                    ItemsList = (System.Windows.Controls.ItemsControl) target;
                    break;
                default:
                    contentLoaded = true;
                    break;
            }
        }

        private sealed class FileItem
        {
            private string name;

            private string fullPath;

            private bool isFolder;

            public FileItem(string name, string fullPath, bool isFolder)
            {
                Name = name;
                FullPath = fullPath;
                IsFolder = isFolder;
            }

            public string Name
            {
                get => name;
                private set => name = value;
            }

            public string FullPath
            {
                get => fullPath;
                private set => fullPath = value;
            }

            public bool IsFolder
            {
                get => isFolder;
                private set => isFolder = value;
            }
        }
    }
}
