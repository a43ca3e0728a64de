namespace WindowsBackUp.Views
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media.Animation;

    /// <summary>
    /// Lookless summary tile. Its template supplies the layout and binds to the properties here.
    /// </summary>
    public sealed class BackupSummaryControl : Control
    {
        public static readonly DependencyProperty TotalMissionsProperty;
        public static readonly DependencyProperty LastBackupTimeProperty;
        public static readonly DependencyProperty TotalSizeProperty;
        public static readonly DependencyProperty ArchiveCountProperty;
        public static readonly DependencyProperty IsHoveredProperty;
        public static readonly DependencyProperty ShowTooltipProperty;
        static BackupSummaryControl()
        {
            // All four text properties share the same default string until values are supplied.
            TotalMissionsProperty = DependencyProperty.Register(ResourceLookup.aup(249320702), typeof(string), typeof(BackupSummaryControl), new PropertyMetadata(ResourceLookup.aup(249320682)));
            LastBackupTimeProperty = DependencyProperty.Register(ResourceLookup.aup(249320671), typeof(string), typeof(BackupSummaryControl), new PropertyMetadata(ResourceLookup.aup(249320682)));
            TotalSizeProperty = DependencyProperty.Register(ResourceLookup.aup(249320650), typeof(string), typeof(BackupSummaryControl), new PropertyMetadata(ResourceLookup.aup(249320682)));
            ArchiveCountProperty = DependencyProperty.Register(ResourceLookup.aup(249320634), typeof(string), typeof(BackupSummaryControl), new PropertyMetadata(ResourceLookup.aup(249320682)));
            // IsHovered and ShowTooltip are set together on mouse enter and leave, so template
            // triggers can use either.
            IsHoveredProperty = DependencyProperty.Register(ResourceLookup.aup(249320615), typeof(bool), typeof(BackupSummaryControl), new PropertyMetadata(false));
            ShowTooltipProperty = DependencyProperty.Register(ResourceLookup.aup(249320599), typeof(bool), typeof(BackupSummaryControl), new PropertyMetadata(false));
            // Makes WPF look up a style keyed by this type. Without it the control falls back to
            // Control's style, which has no template, and renders nothing.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(BackupSummaryControl), new FrameworkPropertyMetadata(typeof(BackupSummaryControl)));
        }

        public string TotalMissions
        {
            get
            {
                return (string) GetValue(TotalMissionsProperty);
            }
            set
            {
                SetValue(TotalMissionsProperty, value);
            }
        }

        public string LastBackupTime
        {
            get
            {
                return (string) GetValue(LastBackupTimeProperty);
            }
            set
            {
                SetValue(LastBackupTimeProperty, value);
            }
        }

        public string TotalSize
        {
            get
            {
                return (string) GetValue(TotalSizeProperty);
            }
            set
            {
                SetValue(TotalSizeProperty, value);
            }
        }

        public string ArchiveCount
        {
            get
            {
                return (string) GetValue(ArchiveCountProperty);
            }
            set
            {
                SetValue(ArchiveCountProperty, value);
            }
        }

        public bool IsHovered
        {
            get
            {
                return (bool) GetValue(IsHoveredProperty);
            }
            set
            {
                SetValue(IsHoveredProperty, value);
            }
        }

        public bool ShowTooltip
        {
            get
            {
                return (bool) GetValue(ShowTooltipProperty);
            }
            set
            {
                SetValue(ShowTooltipProperty, value);
            }
        }

        /// <summary>
        /// The base handler runs first, then the hover and tooltip flags switch on together.
        /// </summary>
        protected override void OnMouseEnter(System.Windows.Input.MouseEventArgs e)
        {
            base.OnMouseEnter(e);
            IsHovered = true;
            ShowTooltip = true;
        }

        /// <summary>
        /// Leaving clears both flags, which hides the tooltip.
        /// </summary>
        protected override void OnMouseLeave(System.Windows.Input.MouseEventArgs e)
        {
            base.OnMouseLeave(e);
            IsHovered = false;
            ShowTooltip = false;
        }
    }
}
