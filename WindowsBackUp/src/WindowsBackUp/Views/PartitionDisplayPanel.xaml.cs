using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using WindowsBackUp.Models.BackupBindingData;

namespace WindowsBackUp.Views
{
    public sealed partial class SyncScrollPanel : UserControl
    {
        private ScrollViewer topScrollViewer;
        private ScrollViewer bottomScrollViewer;
        /// <summary>
        /// Stops the slider and the scroll viewers from re-triggering each other while one handler
        /// is updating the others.
        /// </summary>
        private bool isSyncingScroll = false;

        public SyncScrollPanel()
        {
            this.InitializeComponent();
            this.Loaded += SyncScrollPanel_Loaded;
        }

        public static readonly System.Windows.DependencyProperty SourceDiskPartsDataProperty = System.Windows.DependencyProperty.Register("SourceDiskPartsData", typeof(List<PreviewPartitionInfoItem>), typeof(SyncScrollPanel), new System.Windows.PropertyMetadata(null));

        public static readonly System.Windows.DependencyProperty TargetDiskPartsDataProperty = System.Windows.DependencyProperty.Register("TargetDiskPartsData", typeof(List<PreviewPartitionInfoItem>), typeof(SyncScrollPanel), new System.Windows.PropertyMetadata(null));

        public static readonly System.Windows.DependencyProperty IsRestoreToOriginalProperty = System.Windows.DependencyProperty.Register("IsRestoreToOriginal", typeof(bool), typeof(SyncScrollPanel), new System.Windows.PropertyMetadata(false));

        public List<PreviewPartitionInfoItem> SourceDiskPartsData
        {
            get
            {
                return ((List<PreviewPartitionInfoItem>)(this.GetValue(SourceDiskPartsDataProperty)));
            }
            set
            {
                this.SetValue(SourceDiskPartsDataProperty, value);
            }
        }

        public List<PreviewPartitionInfoItem> TargetDiskPartsData
        {
            get
            {
                return ((List<PreviewPartitionInfoItem>)(this.GetValue(TargetDiskPartsDataProperty)));
            }
            set
            {
                this.SetValue(TargetDiskPartsDataProperty, value);
            }
        }

        public bool IsRestoreToOriginal
        {
            get
            {
                return ((bool)(this.GetValue(IsRestoreToOriginalProperty)));
            }
            set
            {
                this.SetValue(IsRestoreToOriginalProperty, value);
            }
        }

        /// <summary>
        /// ApplyTemplate makes the template parts exist before lookup; the result is null when the
        /// template has no PART_ScrollViewer.
        /// </summary>
        private ScrollViewer GetScrollViewer(ListBox listBox)
        {
            listBox.ApplyTemplate();
            return listBox.Template.FindName("PART_ScrollViewer", listBox) as ScrollViewer;
        }

        private void SyncScrollPanel_Loaded(object sender, RoutedEventArgs e)
        {
            // 获取两个ListBox的ScrollViewer
            topScrollViewer = GetScrollViewer(leftListBox);
            bottomScrollViewer = GetScrollViewer(rightListBox);

            if (topScrollViewer != null)
                topScrollViewer.ScrollChanged += OnListBox_ScrollChanged;

            if (bottomScrollViewer != null)
                bottomScrollViewer.ScrollChanged += OnListBox_ScrollChanged;

            // The shared slider is shown only if either list overflows horizontally; this is
            // decided once, at Loaded.
            if ((topScrollViewer != null && topScrollViewer.ScrollableWidth > 0) || (bottomScrollViewer != null && bottomScrollViewer.ScrollableWidth > 0))
            {
                syncSlider.Visibility = Visibility.Visible;
            }
            else
            {
                syncSlider.Visibility = Visibility.Collapsed;
            }

            syncSlider.ValueChanged += SyncSlider_ValueChanged;
        }

        /// <summary>
        /// The slider value is treated as a fraction of each list's scrollable width, e.g. 0.5 with
        /// ScrollableWidth 400 scrolls to offset 200.
        /// </summary>
        private void SyncSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (isSyncingScroll)
                return;

            isSyncingScroll = true;
            double scrollValue = syncSlider.Value;

            if(topScrollViewer != null)
            {
                // A list with no overflow is left alone, since its offset can only be 0.
                if(topScrollViewer.ScrollableWidth > 0)
                {
                    topScrollViewer.ScrollToHorizontalOffset(scrollValue * topScrollViewer.ScrollableWidth);
                }

            }

            if(bottomScrollViewer != null)
            {
                if(bottomScrollViewer.ScrollableWidth > 0)
                {
                    bottomScrollViewer.ScrollToHorizontalOffset(scrollValue * bottomScrollViewer.ScrollableWidth);
                }
            }
            isSyncingScroll = false;
        }

        /// <summary>
        /// Each list's position becomes a fraction of its own scrollable width; a list that cannot
        /// scroll counts as 0.
        /// </summary>
        private void OnListBox_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            if (isSyncingScroll)
                return;

            isSyncingScroll = true;

            double topScrollValue = 0;
            double bottomScrollValue = 0;

            if (topScrollViewer != null && topScrollViewer.ScrollableWidth > 0)
            {
                topScrollValue = topScrollViewer.HorizontalOffset / topScrollViewer.ScrollableWidth;
            }

            if(bottomScrollViewer != null && bottomScrollViewer.ScrollableWidth > 0)
            {
                bottomScrollValue = bottomScrollViewer.HorizontalOffset / bottomScrollViewer.ScrollableWidth;
            }

            // The slider follows the further-scrolled list, e.g. 0.3 and 0.6 give 0.6.
            syncSlider.Value = Math.Max(topScrollValue, bottomScrollValue);


            isSyncingScroll = false;
        }
    }
}
