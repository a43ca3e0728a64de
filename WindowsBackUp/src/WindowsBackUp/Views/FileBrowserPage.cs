using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Threading;

namespace WindowsBackUp.Views
{
    public sealed class FileBrowserPage : Page, IComponentConnector, IStyleConnector
    {
        private bool isOverTaskButton;

        private bool isOverTaskPanel;

        private Point? dragStartPoint;

        private FileTreeNode dragNode;

        private bool isDragging;

        private bool contentLoaded;

        private readonly DispatcherTimer closeTimer;

        public FileBrowserPage()
        {
            this.InitializeComponent();
            this.closeTimer = new DispatcherTimer
            {
                Interval = TimeSpan.FromMilliseconds(200.0)
            };
            this.closeTimer.Tick += this.OnCloseTimerTick;
            base.Unloaded += this.OnUnloaded;
        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            this.closeTimer.Stop();
        }

        private void OnGridPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DataGrid dataGrid = sender as DataGrid;
            DataGrid grid = dataGrid;
            DependencyObject source = e.OriginalSource as DependencyObject;
            if (grid == null)
            {
                return;
            }
            if (FileBrowserPage.IsInsideButton(source))
            {
                return;
            }
            DataGridRow dataGridRow = (ItemsControl.ContainerFromElement(grid, source) as DataGridRow);
            if (dataGridRow == null)
            {
                return;
            }
            FileTreeNode node = dataGridRow.DataContext as FileTreeNode;
            if (node == null)
            {
                return;
            }
            this.dragStartPoint = new Point?(e.GetPosition(grid));
            this.dragNode = node;
        }

        private void OnGridPreviewMouseMove(object sender, MouseEventArgs e)
        {
            DataGrid dataGrid = sender as DataGrid;
            DataGrid grid = dataGrid;
            if (grid == null || !this.dragStartPoint.HasValue || this.dragNode == null)
            {
                return;
            }
            if (e.LeftButton != MouseButtonState.Pressed)
            {
                this.ResetDrag(grid);
            }
            else
            {
                Point position = e.GetPosition(grid);
                if (!(Math.Abs(position.X - this.dragStartPoint.Value.X) < SystemParameters.MinimumHorizontalDragDistance && Math.Abs(position.Y - this.dragStartPoint.Value.Y) < SystemParameters.MinimumVerticalDragDistance))
                {
                    if (!this.isDragging)
                    {
                        this.isDragging = grid.CaptureMouse();
                        if (this.isDragging)
                        {
                            grid.Cursor = Cursors.SizeAll;
                        }
                    }
                }
            }
        }

        private void OnGridPreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            DataGrid dataGrid = sender as DataGrid;
            DataGrid grid = dataGrid;
            if (grid == null || !this.isDragging)
            {
                this.ResetDrag(grid);
            }
            else
            {
                try
                {
                    RestoreViewModel2 restoreViewModel = this.GetRestoreWorkspace();
                    RestoreViewModel2 TaskListItemViewModel = restoreViewModel;
                    if (TaskListItemViewModel == null)
                    {
                        return;
                    }
                    string str;
                    if (!TryPickFolder(out str))
                    {
                        TaskListItemViewModel.ShowReadyStatus();
                        return;
                    }
                    else
                    {
                        TaskListItemViewModel.TryStartRestore(str, this.dragNode.Path);
                    }
                }
                finally
                {
                    this.ResetDrag(grid);
                }
                e.Handled = true;
            }
        }

        private static bool TryPickFolder(out string path)
        {
            path = null;
            using (System.Windows.Forms.FolderBrowserDialog folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog())
            {
                folderBrowserDialog.ShowNewFolderButton = true;
                if (folderBrowserDialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                {
                    return false;
                }
                path = folderBrowserDialog.SelectedPath;
                return !string.IsNullOrEmpty(path);
            }
        }

        private static bool IsInsideButton(DependencyObject element)
        {
            for (DependencyObject current = element; current != null; current = VisualTreeHelper.GetParent(current))
            {
                if (current is ButtonBase)
                {
                    return true;
                }
            }
            return false;
        }

        private void ResetDrag(DataGrid grid)
        {
            if (grid != null)
            {
                if (Mouse.Captured == grid)
                {
                    Mouse.Capture(null);
                }
                grid.Cursor = null;
            }
            this.dragStartPoint = default(Point?);
            this.dragNode = null;
            this.isDragging = false;
        }

        private void OnTaskButtonMouseEnter(object sender, MouseEventArgs e)
        {
            this.isOverTaskButton = true;
            this.OpenTaskList();
        }

        private void OnTaskButtonMouseLeave(object sender, MouseEventArgs e)
        {
            this.isOverTaskButton = false;
            this.RestartCloseTimer();
        }

        private void OnTaskPanelMouseEnter(object sender, MouseEventArgs e)
        {
            this.isOverTaskPanel = true;
            this.OpenTaskList();
        }

        private void OnTaskPanelMouseLeave(object sender, MouseEventArgs e)
        {
            this.isOverTaskPanel = false;
            this.RestartCloseTimer();
        }

        private void OpenTaskList()
        {
            this.closeTimer.Stop();
            this.SetTaskListOpen(true);
        }

        private void RestartCloseTimer()
        {
            this.closeTimer.Stop();
            this.closeTimer.Start();
        }

        private void OnCloseTimerTick(object sender, EventArgs e)
        {
            this.closeTimer.Stop();
            if (!(this.isOverTaskButton || this.isOverTaskPanel))
            {
                this.SetTaskListOpen(false);
            }
        }

        private void SetTaskListOpen(bool isOpen)
        {
            RestoreViewModel2 TaskListItemViewModel = this.GetRestoreWorkspace();
            if (TaskListItemViewModel != null)
            {
                TaskListItemViewModel.IsTaskListOpen = isOpen;
            }
        }

        private void OnTaskPopupOpened(object sender, EventArgs e)
        {
            if (!(this.isOverTaskButton || this.isOverTaskPanel))
            {
                this.RestartCloseTimer();
            }
        }

        private void OnTaskPopupClosed(object sender, EventArgs e)
        {
            this.closeTimer.Stop();
        }

        private RestoreViewModel2 GetRestoreWorkspace()
        {
            RestoreViewModel restoreViewModel = this.DataContext as RestoreViewModel;
            RestoreViewModel TaskViewModel = restoreViewModel;
            if (TaskViewModel != null)
            {
                return TaskViewModel.FileRestoreWorkspace;
            }
            return null;
        }

        [DebuggerNonUserCode]
        [GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent()
        {
            if (this.contentLoaded)
            {
                return;
            }
            this.contentLoaded = true;
            Uri resourceLocator = new Uri("/BJCPY;component/vm/fileviewview/iuinj.xaml", UriKind.Relative);
            Application.LoadComponent(this, resourceLocator);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        void IComponentConnector.Connect(int connectionId, object target)
        {
            this.contentLoaded = true;
        }

        [DebuggerNonUserCode]
        [GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        void IStyleConnector.Connect(int connectionId, object target)
        {
            switch (connectionId)
            {
                case 1:
                    Button button = (Button)target;
                    button.MouseEnter += this.OnTaskButtonMouseEnter;
                    ((Button)target).MouseLeave += this.OnTaskButtonMouseLeave;
                    return;
                default:
                    return;
                case 2:
                    ((Popup)target).Opened += this.OnTaskPopupOpened;
                    ((Popup)target).Closed += this.OnTaskPopupClosed;
                    return;
                case 3:
                    ((Border)target).MouseEnter += this.OnTaskPanelMouseEnter;
                    ((Border)target).MouseLeave += this.OnTaskPanelMouseLeave;
                    return;
                case 4:
                    ((DataGrid)target).PreviewMouseLeftButtonDown += this.OnGridPreviewMouseLeftButtonDown;
                    ((DataGrid)target).PreviewMouseMove += this.OnGridPreviewMouseMove;
                    ((DataGrid)target).PreviewMouseLeftButtonUp += this.OnGridPreviewMouseLeftButtonUp;
                    return;
            }
        }
    }
}
