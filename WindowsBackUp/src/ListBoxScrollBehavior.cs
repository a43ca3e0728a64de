using System.Collections.Specialized;
using System.Windows.Controls;
using System.Windows.Interactivity;
using WindowsBackUp.Models;

/// <summary>
/// 分区列表滚动至视野中
/// </summary>
public sealed class ListBoxScrollBehavior : Behavior<ListBox>
{
    /// <summary>
    /// 开始自动滚动
    /// </summary>
    protected override void OnAttached()
    {
        // ListBox.Items raises CollectionChanged, so any add, remove, move or reset re-runs the
        // scroll.
        base.OnAttached();
        ((INotifyCollectionChanged)AssociatedObject.Items).CollectionChanged += Items_CollectionChanged;
    }

    /// <summary>
    /// 停止自动滚动
    /// </summary>
    protected override void OnDetaching()
    {
        // Unsubscribing keeps the Items collection from holding on to this behaviour after it is
        // removed.
        base.OnDetaching();
        ((INotifyCollectionChanged)AssociatedObject.Items).CollectionChanged -= Items_CollectionChanged;
    }

    /// <summary>
    /// 自动滚动处理方法
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void Items_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        if (AssociatedObject.HasItems)
        {
            // Only the first selected PartitionInfo counts; other item types are skipped.
            for(int i = 0;i < AssociatedObject.Items.Count; i++)
            {
                var item = AssociatedObject.Items[i] as PartitionInfo;
                if(item != null && item.IsSelected == true)
                {
                    // The item after the selected one is scrolled in so that it is visible too;
                    // the last item has no successor and is scrolled in itself.
                    if(i < AssociatedObject.Items.Count - 1)
                    {
                        AssociatedObject.ScrollIntoView(AssociatedObject.Items[i + 1]);
                        break;
                    }
                    else
                    {
                        AssociatedObject.ScrollIntoView(AssociatedObject.Items[i]);
                        break;
                    }
                }
            }
        }
    }
}
