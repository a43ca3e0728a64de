using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace WindowsBackUp.Views
{
    /// <summary>
    /// InlineEditor.xaml 的交互逻辑
    /// </summary>
    public sealed partial class InlineEditor : UserControl
    {
        /// <summary>
        /// Snapshot of Text taken when editing starts. CancelEditing restores it, and
        /// CompleteEditing compares the trimmed input against it.
        /// </summary>
        private string _originalText;

        private bool _isEditing;

        /// <summary>
        /// Tracks whether this control is subscribed to the main window's PreviewMouseDown. Add
        /// subscribes only once, and Remove unsubscribes only after an add.
        /// </summary>
        private bool _isPreviewMouseDownRegistered;

        public InlineEditor()
        {
            InitializeComponent();

            // 然后添加自定义的鼠标事件处理
            DisplayPanel.MouseEnter += MyUserControl_MouseEnter;
            DisplayPanel.MouseLeave += MyUserControl_MouseLeave;

            // Loaded takes the RoutedEventArgs overload, which shows the fixed icon when fixed
            // mode is on. The DisplayPanel subscriptions above take the MouseEventArgs overload.
            // Unloaded removes the main-window handler so the window no longer calls into this
            // control.
            this.Loaded += MyUserControl_MouseEnter;
            this.Unloaded += MyUserControl_MouseLeave;
        }

        #region 依赖属性定义

        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register(nameof(Text), typeof(string), typeof(InlineEditor),
                new PropertyMetadata(string.Empty));

        public static readonly DependencyProperty PathTextProperty =
            DependencyProperty.Register(nameof(PathText), typeof(string), typeof(InlineEditor),
                new PropertyMetadata(string.Empty));

        public static readonly DependencyProperty TextLineHeightProperty =
            DependencyProperty.Register(nameof(TextLineHeight), typeof(double), typeof(InlineEditor),
                new PropertyMetadata(0.0));

        public static readonly DependencyProperty TextMaxWithProperty =
            DependencyProperty.Register(nameof(TextMaxWith), typeof(double), typeof(InlineEditor),
                new PropertyMetadata(0.0));

        public static readonly DependencyProperty EditIconIsEditFixedProperty =
            DependencyProperty.Register(nameof(EditIconIsEditFixed), typeof(bool), typeof(InlineEditor),
                new PropertyMetadata(false));

        public static readonly DependencyProperty EditIconPositionProperty =
            DependencyProperty.Register(nameof(EditIconPosition), typeof(bool), typeof(InlineEditor),
                new PropertyMetadata(false));

        /// <summary>
        /// When true, ValidateText also checks the renamed path on disk and rewrites PathText on
        /// success.
        /// </summary>
        public static readonly DependencyProperty IsArchiveDovumentProperty =
            DependencyProperty.Register(nameof(IsArchiveDovument), typeof(bool), typeof(InlineEditor),
                new PropertyMetadata(false));

        public static readonly DependencyProperty IsShowBackupTypeTextProperty =
            DependencyProperty.Register(nameof(IsShowBackupTypeText), typeof(bool), typeof(InlineEditor),
                new PropertyMetadata(false));
        
        public static readonly DependencyProperty CurrentBackupTypeProperty =
            DependencyProperty.Register(nameof(CurrentBackupType), typeof(int), typeof(InlineEditor),
                new PropertyMetadata(0));


        public static readonly RoutedEvent TextEditCompletedEvent =
            EventManager.RegisterRoutedEvent(nameof(TextEditCompleted), RoutingStrategy.Bubble,
                typeof(RoutedEventHandler), typeof(InlineEditor));

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public string PathText
        {
            get { return (string)GetValue(PathTextProperty); }
            set { SetValue(PathTextProperty, value); }
        }

        public double TextLineHeight
        {
            get { return (double)GetValue(TextLineHeightProperty); }
            set { SetValue(TextLineHeightProperty, value); }
        }

        public double TextMaxWith
        {
            get { return (double)GetValue(TextMaxWithProperty); }
            set { SetValue(TextMaxWithProperty, value); }
        }

        public bool EditIconIsEditFixed
        {
            get { return (bool)GetValue(EditIconIsEditFixedProperty); }
            set { SetValue(EditIconIsEditFixedProperty, value); }
        }

        public bool EditIconPosition
        {
            get { return (bool)GetValue(EditIconPositionProperty); }
            set { SetValue(EditIconPositionProperty, value); }
        }

        public bool IsArchiveDovument
        {
            get { return (bool)GetValue(IsArchiveDovumentProperty); }
            set { SetValue(IsArchiveDovumentProperty, value); }
        }

        public bool IsShowBackupTypeText
        {
            get { return (bool)GetValue(IsShowBackupTypeTextProperty); }
            set { SetValue(IsShowBackupTypeTextProperty, value); }
        }

        public int CurrentBackupType
        {
            get { return (int)GetValue(CurrentBackupTypeProperty); }
            set { SetValue(CurrentBackupTypeProperty, value); }
        }
        #endregion

        public event RoutedEventHandler TextEditCompleted
        {
            add { AddHandler(TextEditCompletedEvent, value); }
            remove { RemoveHandler(TextEditCompletedEvent, value); }
        }

        // 添加MouseEnter处理
        private void MyUserControl_MouseEnter(object sender, RoutedEventArgs e)
        { 
            // 如果是编辑固定图标模式
            if (EditIconIsEditFixed)
            {
                // 获取当前图标的位置
                if (EditIconPosition)
                {
                    SecondaryEditButton.Visibility = Visibility.Visible;
                }
                else
                {
                    EditButton.Visibility = Visibility.Visible;
                }
            }
        }

        // 添加MouseLeave处理
        private void MyUserControl_MouseLeave(object sender, RoutedEventArgs e)
        {
            RemoveGlobalClickHandler();
        }

        /// <summary>
        /// Hover toggles the icons only outside edit mode and only when the icon is not fixed.
        /// </summary>
        private void MyUserControl_MouseEnter(object sender, MouseEventArgs e)
        {
            if (_isEditing || EditIconIsEditFixed)
                return;

            ShowEditIcon(true);
        }

        private void MyUserControl_MouseLeave(object sender, MouseEventArgs e)
        {
            if (_isEditing || EditIconIsEditFixed)
                return;

            ShowEditIcon(false);
        }

        private void EditButton_Click(object sender, RoutedEventArgs e)
        {
            StartEditing();
        }

        private void TextBox_Edit_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                CompleteEditing();
                e.Handled = true;
            }
            else if (e.Key == Key.Escape)
            {
                CancelEditing();
                e.Handled = true;
            }
        }

        private void SaveButton_Click(object sender, RoutedEventArgs e)
        {
            CompleteEditing();
        }

        private void StartEditing()
        {
            if (_isEditing)
                return;

            // The snapshot must be taken before _isEditing is set, so that Cancel and Complete
            // compare against the text shown before editing began.
            _originalText = this.Text;

            _isEditing = true;

            EditTextBox.Text = _originalText;
            // 将光标移动到文本末尾
            if (!string.IsNullOrEmpty(_originalText))
            {
                EditTextBox.CaretIndex = _originalText.Length;
            }

            DisplayPanel.Visibility = Visibility.Collapsed;
            EditPanel.Visibility = Visibility.Visible;
            // The outside-click handler is attached only while editing. ExitEditMode and the
            // mouse-leave and unload paths detach it.
            AddGlobalClickHandler();
            
            EditTextBox.Focus();
        }

        private void CompleteEditing()
        {
            if (!_isEditing)
                return;

            // Null input becomes empty. Input that equals the original after trimming exits
            // without validation and without raising TextEditCompleted.
            var newText = EditTextBox.Text?.Trim() ?? string.Empty;

            // 如果文本没有变化，直接退出编辑模式
            if (newText == _originalText)
            {
                ExitEditMode();
                return;
            }

            // 验证文本
            if (ValidateText(newText))
            {
                // Text is set first and the event is raised last, so handlers see the new Text
                // with the control already back in display mode.
                Text = newText;
                ExitEditMode();
                RaiseEvent(new RoutedEventArgs(TextEditCompletedEvent, this));
            }
            else
            {
                // A rejected name silently reverts to the original text rather than keeping the
                // editor open.
                CancelEditing();
            }
        }

        private void CancelEditing()
        {
            if (!_isEditing)
                return;

            Text = _originalText;
            ExitEditMode();
        }

        private void ExitEditMode()
        {
            _isEditing = false;
            DisplayPanel.Visibility = Visibility.Visible;
            EditPanel.Visibility = Visibility.Collapsed;
            // In fixed-icon mode ShowEditIcon returns early, so the fixed icon stays visible after
            // editing.
            ShowEditIcon(false);
            RemoveGlobalClickHandler();
        }

        private void ShowEditIcon(bool show)
        {
            if (EditIconIsEditFixed)
                return;

            if (EditButton != null) EditButton.Visibility = show ? Visibility.Visible : Visibility.Collapsed;
            if (SecondaryEditButton != null) SecondaryEditButton.Visibility = show ? Visibility.Visible : Visibility.Collapsed;

        }
        /// <summary>
        /// 添加全局鼠标事件处理
        /// </summary>
        private void AddGlobalClickHandler()
        {
            // The guard prevents double subscription. A single -= would remove only one of two
            // identical handlers.
            if (!_isPreviewMouseDownRegistered)
            {
                // 在主窗口上注册PreviewMouseDown事件
                Application.Current.MainWindow.PreviewMouseDown += MainWindow_PreviewMouseDown;
                _isPreviewMouseDownRegistered = true;
            }
        }

        /// <summary>
        /// 移除全局鼠标事件处理
        /// </summary>
        private void RemoveGlobalClickHandler()
        {
            // MainWindow can be null during shutdown. In that case the flag stays set.
            if (_isPreviewMouseDownRegistered && Application.Current.MainWindow != null)
            {
                Application.Current.MainWindow.PreviewMouseDown -= MainWindow_PreviewMouseDown;
                _isPreviewMouseDownRegistered = false;
            }
        }

        /// <summary>
        /// 主窗口PreviewMouseDown事件处理
        /// </summary>
        private void MainWindow_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // The position is taken relative to this control. Any click outside its ActualWidth x
            // ActualHeight box commits the edit, while clicks inside it, including on the check
            // button, do not.
            if (!_isEditing)
                return;

            if (EditPanel.Visibility == Visibility.Collapsed)
                return;

            // 获取点击位置
            Point click_point = e.GetPosition(this);

            // 检查点击位置是否在控件范围外
            if (click_point.X < 0 || click_point.Y < 0 ||
                click_point.X > this.ActualWidth || click_point.Y > this.ActualHeight)
            {
                // 点击在控件外部，自动保存
                CompleteEditing();
            }
        }

        #region 验证

        /// <summary>
        /// Returns false to reject the name. In archive mode, a successful check also writes the
        /// new location into PathText. Any exception counts as a rejection.
        /// </summary>
        private bool ValidateText(string text)
        {
            try
            {
                string full_path;

                string parent_path = string.Empty;

                string output = string.Empty;

                AppLogger3.LogInfo("磁盘名称不符合要求");

                if (!FileNameValidator.IsValidFileName(text))
                {
                    return false;
                }

                if (IsArchiveDovument)
                {
                    // The candidate full path is built from PathText with the original name
                    // replaced by the new one.
                    full_path = FileNameValidator.ReplaceLast(PathText, _originalText, text);
                    AppLogger3.LogInfo($"验证文件 路径 {PathText} {_originalText} {text}");
                    if (string.IsNullOrEmpty(full_path))
                    {
                        AppLogger3.LogInfo("验证文件 路径长度不符合要求");
                    }

                    var file_name = Path.GetFileName(full_path);

                    var parent_dir = Path.GetDirectoryName(full_path);

                    var root_path = Path.GetPathRoot(full_path);

                    var check_parent_path = false;

                    // For "D:\a.docx", GetDirectoryName and GetPathRoot both return "D:\", so a
                    // file at a drive root never renames its parent.
                    if (root_path != parent_dir)
                    {
                        // The parent folder is renamed together with the file only when its name
                        // equals the original name.
                        check_parent_path = Path.GetFileName(parent_dir) == _originalText;
                    }

                    if (check_parent_path)
                    {
                        // The renamed parent folder must not already exist.
                        output = FileNameValidator.ReplaceLast(parent_dir, _originalText, text);

                        if (string.IsNullOrEmpty(output))
                        {
                            AppLogger3.LogInfo("输入的文件夹名称需要修改");
                            return false;
                        }
                        else if (Directory.Exists(output))
                        {
                            AppLogger3.LogInfo("输入的文件夹名称已存在");
                            return false;
                        }
                    }
                    else
                    {
                        AppLogger3.LogInfo("父目录不是选择目录无需修改父目录 ");

                        output = parent_dir;

                    }

                    // The result is the new parent folder combined with the renamed file name.
                    parent_path = Path.Combine(output, file_name);

                    if (File.Exists(full_path))
                    {
                        AppLogger3.LogInfo("输入的文件名称已存在");
                        return false;
                    }

                    // Paths of 260 characters or more are rejected, so at most 259 characters are
                    // accepted.
                    if (parent_path.Length >= 260)
                    {
                        AppLogger3.LogInfo("输入的Word文档路径长度不符合要求");
                        return false;

                    }

                    // PathText changes only after every check has passed.
                    PathText = parent_path;

                }
                return true;

            }
            catch (Exception ex)
            {
                AppLogger3.LogInfo("KChoicePathEditControl 的 ValidateText 函数出错:" + ex.Message);
                return false;
            }
        }

        #endregion

    }
}
