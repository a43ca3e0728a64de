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
            bool flag = grid == null;
            if (flag)
            {
                return;
            }
            bool flag4 = FileBrowserPage.IsInsideButton(source);
            bool flag5 = flag4;
            if (flag5)
            {
                return;
            }
            DataGridRow dataGridRow = (ItemsControl.ContainerFromElement(grid, source) as DataGridRow);
            bool flag6 = dataGridRow == null;
            bool flag7 = flag6;
            if (flag7)
            {
                return;
            }
            FileTreeNode node = dataGridRow.DataContext as FileTreeNode;
            bool flag8 = node == null;
            bool flag9 = flag8;
            if (flag9)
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
            bool flag = grid == null || !this.dragStartPoint.HasValue || this.dragNode == null;
            bool flag2 = flag;
            if (flag2)
            {
                return;
            }
            bool flag3 = e.LeftButton != MouseButtonState.Pressed;
            bool flag4 = flag3;
            if (flag4)
            {
                this.ResetDrag(grid);
            }
            else
            {
                Point position = e.GetPosition(grid);
                bool flag5 = Math.Abs(position.X - this.dragStartPoint.Value.X) < SystemParameters.MinimumHorizontalDragDistance && Math.Abs(position.Y - this.dragStartPoint.Value.Y) < SystemParameters.MinimumVerticalDragDistance;
                bool flag6 = flag5;
                if (!flag6)
                {
                    bool flag7 = this.isDragging;
                    bool flag8 = !flag7;
                    if (flag8)
                    {
                        this.isDragging = grid.CaptureMouse();
                        bool flag9 = this.isDragging;
                        if (flag9)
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
            bool flag = grid == null || !this.isDragging;
            bool flag2 = flag;
            if (flag2)
            {
                this.ResetDrag(grid);
            }
            else
            {
                try
                {
                    RestoreViewModel2 restoreViewModel = this.GetRestoreWorkspace();
                    RestoreViewModel2 TaskListItemViewModel = restoreViewModel;
                    bool flag3 = TaskListItemViewModel == null;
                    bool flag4 = flag3;
                    if (flag4)
                    {
                        return;
                    }
                    string str;
                    bool flag5 = TryPickFolder(out str);
                    bool flag6 = !flag5;
                    if (flag6)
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
                bool flag = current is ButtonBase;
                bool flag2 = flag;
                if (flag2)
                {
                    return true;
                }
            }
            return false;
        }

        private void ResetDrag(DataGrid grid)
        {
            bool flag = grid != null;
            bool flag2 = flag;
            if (flag2)
            {
                bool flag3 = Mouse.Captured == grid;
                bool flag4 = flag3;
                if (flag4)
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
            bool flag = this.isOverTaskButton || this.isOverTaskPanel;
            bool flag2 = !flag;
            if (flag2)
            {
                this.SetTaskListOpen(false);
            }
        }

        private void SetTaskListOpen(bool isOpen)
        {
            RestoreViewModel2 TaskListItemViewModel = this.GetRestoreWorkspace();
            bool flag = TaskListItemViewModel != null;
            if (flag)
            {
                TaskListItemViewModel.IsTaskListOpen = isOpen;
            }
        }

        private void OnTaskPopupOpened(object sender, EventArgs e)
        {
            bool flag = this.isOverTaskButton || this.isOverTaskPanel;
            bool flag2 = !flag;
            if (flag2)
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
            bool flag = TaskViewModel != null;
            if (flag)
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
