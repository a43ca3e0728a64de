using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace WindowsBackUp.Views
{
    [TemplatePart(Name = "PART_root", Type = typeof(Grid))]
    sealed partial class PartitionedListBox : ListBox
    {
        /// <summary>
        /// Default minimum width of each item column, in device-independent pixels; applied to the
        /// even-numbered columns below.
        /// </summary>
        public static readonly DependencyProperty ItemPartitionMinWidthProperty = DependencyProperty.Register(ResourceLookup.aup(249322456), typeof(double), typeof(PartitionedListBox), new PropertyMetadata((double)110));
        public double ItemPartitionMinWidth
        {
            get
            {
                return (double)GetValue(ItemPartitionMinWidthProperty);
            }
            set
            {
                SetValue(ItemPartitionMinWidthProperty, value);
            }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            this.Loaded += (sender, e) =>
            {
                if (GetTemplateChild("PART_root") is Grid root)
                {
                    PartitionedListBox_Loaded(root);
                }
            };
        }

        /// <summary>
        /// Lays children out on a seven-column grid. Even columns 0, 2, 4 and 6 hold items at 15*
        /// width, and odd columns are 2* gaps, so at most four items share a row.
        /// </summary>
        private void PartitionedListBox_Loaded(Grid s)
        {
            // With four or fewer children, only the columns are rebuilt, with 12-pixel minimum
            // gaps; the rows are left unchanged.
            if (s.Children.Count <= 4)
            {
                s.ColumnDefinitions.Clear();
                for (int i = 0; i < 7; i++)
                {
                    if (i % 2 != 0)
                    {
                        s.ColumnDefinitions.Add(new ColumnDefinition()
                        {
                            MinWidth = 12,
                            Width = new GridLength(2, GridUnitType.Star)
                        });

                    }
                    else
                    {
                        s.ColumnDefinitions.Add(new ColumnDefinition()
                        {
                            MinWidth = ItemPartitionMinWidth,
                            Width = new GridLength(15, GridUnitType.Star)
                        });
                    }
                }
            }
            else
            {
                // With more than four children, the gaps shrink to a 4-pixel minimum and the rows
                // are rebuilt from scratch.
                s.ColumnDefinitions.Clear();
                s.RowDefinitions.Clear();
                for (int i = 0; i < 7; i++)
                {
                    if (i % 2 != 0)
                    {
                        s.ColumnDefinitions.Add(new ColumnDefinition()
                        {
                            MinWidth = 4,
                            Width = new GridLength(2, GridUnitType.Star)
                        });

                    }
                    else
                    {
                        s.ColumnDefinitions.Add(new ColumnDefinition()
                        {
                            MinWidth = ItemPartitionMinWidth,
                            Width = new GridLength(15, GridUnitType.Star)
                        });
                    }
                }

                // The row count is the ceiling of children / 4; for example, 9 children give 2 + 1
                // = 3 rows. A single row adds no definitions, which leaves the grid's implicit
                // single row.
                for (int i = 0; i < (s.Children.Count / 4) + (s.Children.Count % 4 > 0 ? 1 : 0); i++)
                {
                    if ((s.Children.Count / 4) + (s.Children.Count % 4 > 0 ? 1 : 0) > 1)
                    {
                        s.RowDefinitions.Add(new RowDefinition()
                        {
                            Height = new GridLength(1, GridUnitType.Star)
                        });

                    }

                }
            }

            // Child i goes to column (i % 4) * 2 and row i / 4; for example, child 5 lands in
            // column 2, row 1. With four or fewer children, the column is i * 2 and the row is not
            // set.
            for (int i = s.Children.Count - 1; i >= 0; i--)
            {
                var i1 = (s.Children[i] as FrameworkElement).DataContext;
                if (s.Children.Count <= 4)
                {
                    Grid.SetColumn(s.Children[i], i * 2);
                }
                else
                {
                    var row = i / 4;
                    Grid.SetColumn(s.Children[i], i % 4 * 2);
                    Grid.SetRow(s.Children[i], row);
                }
            }
        }
    }
}
