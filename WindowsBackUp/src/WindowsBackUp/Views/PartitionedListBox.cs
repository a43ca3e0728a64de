/*
 * Lays out the list items in a grid of three equal columns, and wraps them onto extra rows when
 * there are more than three.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace WindowsBackUp.Views
{
	/// <summary>
	/// Item的容器控件
	/// </summary>
	[TemplatePart(Name = "PART_root", Type = typeof(Grid))]
	internal sealed partial class PartitionedListBox : ListBox
	{
		/// <summary>
		/// This is the minimum width of each of the three columns; the default of 304 makes the
		/// grid at least 912 wide.
		/// </summary>
		public static readonly DependencyProperty ItemPartitionMinWidthProperty = DependencyProperty.Register("ItemPartitionMinWidth", typeof(double), typeof(PartitionedListBox), new PropertyMetadata(304.0));

		public double ItemPartitionMinWidth
		{
			get
			{
				return (double)base.GetValue(PartitionedListBox.ItemPartitionMinWidthProperty);
			}
			set
			{
				base.SetValue(PartitionedListBox.ItemPartitionMinWidthProperty, value);
			}
		}

		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();
			// The layout work runs on the Loaded event, after the template has been applied.
			base.Loaded += this.OnLoaded;
		}

		private void ArrangeItems(Grid grid)
		{
			// With three or fewer children there is a single row; two children still leave the
			// third column reserved at its minimum width.
			if (grid.Children.Count <= 3)
			{
				grid.ColumnDefinitions.Clear();
				for (int i = 0; i < 3; i++)
				{
					grid.ColumnDefinitions.Add(new ColumnDefinition
					{
						MinWidth = this.ItemPartitionMinWidth,
						Width = new GridLength((double)15, GridUnitType.Star)
					});
				}
			}
			else
			{
				grid.ColumnDefinitions.Clear();
				grid.RowDefinitions.Clear();
				for (int j = 0; j < 3; j++)
				{
					grid.ColumnDefinitions.Add(new ColumnDefinition
					{
						MinWidth = this.ItemPartitionMinWidth,
						Width = new GridLength((double)15, GridUnitType.Star)
					});
				}
				// The row count is the child count divided by three, rounded up: 7 children give 2
				// + 1 = 3 rows.
				int num = grid.Children.Count / 3 + ((grid.Children.Count % 3 > 0) ? 1 : 0);
				if (num > 1)
				{
					for (int k = 0; k < num; k++)
					{
						grid.RowDefinitions.Add(new RowDefinition
						{
							Height = new GridLength((double)1, GridUnitType.Star)
						});
					}
				}
			}
			for (int l = grid.Children.Count - 1; l >= 0; l--)
			{
				if (grid.Children.Count <= 3)
				{
					Grid.SetColumn(grid.Children[l], l);
				}
				else
				{
					// Children fill each row from left to right, so child 5 goes to row 1, column
					// 2.
					int num2 = l / 3;
					Grid.SetColumn(grid.Children[l], l % 3);
					Grid.SetRow(grid.Children[l], num2);
				}
			}
		}
	}
}
