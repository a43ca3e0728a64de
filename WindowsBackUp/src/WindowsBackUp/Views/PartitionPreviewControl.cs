using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using WindowsBackUp.Models.BackupBindingData;

namespace WindowsBackUp.Views
{
    /// <summary>
    ///     DiskPartitionViewer.xaml 的交互逻辑
    /// </summary>
    public sealed class PartitionPreviewControl : UserControl, System.Windows.Markup.IComponentConnector
    {
        public static readonly DependencyProperty SourceDiskPartsDataProperty = DependencyProperty.Register(StringResources.eco(1380007899),
            typeof(List<PreviewPartitionInfoItem>), typeof(PartitionPreviewControl), new PropertyMetadata(null));

        public static readonly DependencyProperty TargetDiskPartsDataProperty = DependencyProperty.Register(StringResources.eco(1380007921),
            typeof(List<PreviewPartitionInfoItem>), typeof(PartitionPreviewControl), new PropertyMetadata(null));

        public static readonly DependencyProperty IsRestoreToOriginalProperty = DependencyProperty.Register(StringResources.eco(1380007919), typeof(bool),
            typeof(PartitionPreviewControl), new PropertyMetadata(false));


        private ScrollViewer leftScrollViewer;

        private ScrollViewer rightScrollViewer;

        private bool isSyncingScroll;

        internal PartitionPreviewControl RootControl;

        internal ListBox LeftList;

        internal Slider OffsetSlider;

        internal ListBox RightList;

        private bool contentLoaded;

        public PartitionPreviewControl()
        {
            InitializeComponent();
            Loaded += OnLoaded;
        }

        public List<PreviewPartitionInfoItem> SourceDiskPartsData
        {
            get => (List<PreviewPartitionInfoItem>) GetValue(SourceDiskPartsDataProperty);
            set => SetValue(SourceDiskPartsDataProperty, value);
        }

        public List<PreviewPartitionInfoItem> TargetDiskPartsData
        {
            get => (List<PreviewPartitionInfoItem>) GetValue(TargetDiskPartsDataProperty);
            set => SetValue(TargetDiskPartsDataProperty, value);
        }

        public bool IsRestoreToOriginal
        {
            get => (bool) GetValue(IsRestoreToOriginalProperty);
            set => SetValue(IsRestoreToOriginalProperty, value);
        }

        private ScrollViewer GetScrollViewer(ListBox listBox)
        {
            listBox.ApplyTemplate();
            return listBox.Template.FindName(StringResources.eco(1380007813), listBox) as ScrollViewer;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            leftScrollViewer = GetScrollViewer(LeftList);
            rightScrollViewer = GetScrollViewer(RightList);
            if (leftScrollViewer != null)
            {
                leftScrollViewer.ScrollChanged += OnListScrollChanged;
            }

            if (rightScrollViewer != null)
            {
                rightScrollViewer.ScrollChanged += OnListScrollChanged;
            }

            if (leftScrollViewer.ScrollableWidth > 0 || rightScrollViewer.ScrollableWidth > 0)
            {
                OffsetSlider.Visibility = Visibility.Visible;
            }
            else
            {
                OffsetSlider.Visibility = Visibility.Collapsed;
            }

            OffsetSlider.ValueChanged += OnOffsetSliderValueChanged;
        }

        private void OnOffsetSliderValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (isSyncingScroll)
            {
                return;
            }

            isSyncingScroll = true;

            var val = OffsetSlider.Value;

            if (leftScrollViewer != null)
            {
                if (leftScrollViewer.ScrollableWidth > 0)
                {
                    leftScrollViewer.ScrollToHorizontalOffset(val * leftScrollViewer.ScrollableWidth);
                }
            }

            if (rightScrollViewer != null)
            {
                if (rightScrollViewer.ScrollableWidth > 0)
                {
                    rightScrollViewer.ScrollToHorizontalOffset(val * rightScrollViewer.ScrollableWidth);
                }
            }

            isSyncingScroll = false;
        }

        private void OnListScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            if (isSyncingScroll)
            {
                return;
            }

            isSyncingScroll = true;

            var ratioA = leftScrollViewer != null && leftScrollViewer.ScrollableWidth > 0 ? leftScrollViewer.HorizontalOffset / leftScrollViewer.ScrollableWidth : 0;
            var ratioB = rightScrollViewer != null && rightScrollViewer.ScrollableWidth > 0 ? rightScrollViewer.HorizontalOffset / rightScrollViewer.ScrollableWidth : 0;
            OffsetSlider.Value = System.Math.Max(ratioA, ratioB);

            isSyncingScroll = false;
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
                new System.Uri(StringResources.eco(1380007869),
                    System.UriKind.Relative);

            System.Windows.Application.LoadComponent(this, resourceLocater);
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
                    RootControl = (PartitionPreviewControl) target;
                    break;
                case 2:
                    LeftList = (System.Windows.Controls.ListBox) target;
                    break;
                case 3:
                    OffsetSlider = (System.Windows.Controls.Slider) target;
                    break;
                case 4:
                    RightList = (System.Windows.Controls.ListBox) target;
                    break;
                default:
                    contentLoaded = true;
                    break;
            }
        }
    }
}
