using System.Windows;
using System.Windows.Controls;

namespace WindowsBackUp.Views
{
    /// <summary>
    /// 列表控件 将子项按每行三列的网格排列
    ///</summary>
    [TemplatePart(Name = "PART_root", Type = typeof(Grid))]
    sealed class ItemPartitionListBox : ListBox
    {
        /// <summary>
        ///  依赖属性 每项的分区最小宽度
        /// </summary>
        public static readonly DependencyProperty ItemPartitionMinWidthProperty =
            DependencyProperty.Register(ExecutionGuard.aup(249322456), typeof(double), typeof(ItemPartitionListBox),
                new PropertyMetadata(304d));
        /// <summary>
        ///  获取或设置 每项的分区最小宽度
        /// </summary>
        public double ItemPartitionMinWidth
        {
            // Read only when the control loads; no change callback is registered, so a later
            // change does not rebuild the columns. With the default 304, the three columns
            // together need at least 912 units of width.
            get { return (double)GetValue(ItemPartitionMinWidthProperty); }
            set { SetValue(ItemPartitionMinWidthProperty, value); }
        }
        /// <summary>
        /// 继承模版
        /// </summary>
        public override void OnApplyTemplate()
        {

            base.OnApplyTemplate();
            // Layout is deferred to Loaded, and the children of PART_root are read at that point
            // rather than when the template is applied.
            this.Loaded += GridRoot_Loaded;

        }
        /// <summary>
        /// 加载模版
        /// </summary>
        private void GridRoot_Loaded(object sender, RoutedEventArgs e)
        {
            Grid root = GetTemplateChild("PART_root") as Grid;
            // A template without a Grid named PART_root is left as it is.
            if (root == null)
                return;
            // Up to three children use one row. Each of the three columns gets an equal 15* share,
            // never narrower than ItemPartitionMinWidth.
            if (root.Children.Count <= 3)
            {
                root.ColumnDefinitions.Clear();
                for (int i = 0; i < 3; i++)
                {
                    root.ColumnDefinitions.Add(new ColumnDefinition()
                    {
                        MinWidth = ItemPartitionMinWidth,
                        Width = new GridLength(15, GridUnitType.Star)
                    });
                }
            }
            else
            {
                root.ColumnDefinitions.Clear();
                root.RowDefinitions.Clear();
                for (int i = 0; i < 3; i++)
                {
                    root.ColumnDefinitions.Add(new ColumnDefinition()
                    {
                        MinWidth = ItemPartitionMinWidth,
                        Width = new GridLength(15, GridUnitType.Star)
                    });
                }
                // Row count is Children.Count divided by 3, rounded up. For example, 7 children
                // give 2 + 1 = 3 rows.
                int rows = root.Children.Count / 3 + (root.Children.Count % 3 > 0 ? 1 : 0);

                if (rows > 1)
                {
                    for (int i = 0; i < rows; i++)
                    {
                        root.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });
                    }
                }
            }

            // Child index i goes to row i / 3 and column i % 3, so rows fill left to right. For
            // example, index 7 lands in row 2, column 1. With three or fewer children the index is
            // the column.
            for (int i = root.Children.Count - 1; i >= 0; i--)
            {
                var item = root.Children[i] as FrameworkElement;
                var data = item.DataContext;
                if (root.Children.Count <= 3)
                {
                    Grid.SetColumn(root.Children[i], i);
                }
                else
                {
                    int row = i / 3;
                    Grid.SetColumn(root.Children[i], i % 3);
                    Grid.SetRow(root.Children[i], row);
                }



            }
        }
    }
}
