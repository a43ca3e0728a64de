/*
 * Keeps the selected partition in view in a ListBox. Whenever the list's items change, the
 * behavior finds the first selected PartitionInfo and scrolls so that the row after it is visible
 * too.
 */
using System.Collections.Specialized;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Interactivity;

/// <summary>
/// ListBoxAutoScrollBehavior
/// </summary>
public sealed class ListBoxAutoScrollBehavior : Behavior<ListBox>
{
    /// <summary>
    /// 重写
    /// </summary>
    protected override void OnAttached()
    {
        base.OnAttached();
        ((INotifyCollectionChanged)this.AssociatedObject.Items).CollectionChanged += this.OnCollectionChanged;
    }

    /// <summary>
    /// 重写
    /// </summary>
    protected override void OnDetaching()
    {
        // Unsubscribing here removes the handler that OnAttached added to the item collection's
        // event.
        base.OnDetaching();
        ((INotifyCollectionChanged)this.AssociatedObject.Items).CollectionChanged -= this.OnCollectionChanged;
    }

    /// <summary>
    /// OnCollectionChanged
    /// </summary>
    private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        if (!AssociatedObject.HasItems)
            return;
        for (int i = 0; i < AssociatedObject.Items.Count; i++)
        {
            var item = AssociatedObject.Items[i] as WindowsBackUp.Models.PartitionInfo;
            if (item != null && item.IsSelected)
            {
                // Scrolling to the next row brings the selected row into view with one row of
                // margin below it. The last row has no next row, so the list scrolls to that row
                // itself.
                if (i < AssociatedObject.Items.Count - 1)
                    AssociatedObject.ScrollIntoView(AssociatedObject.Items[i + 1]);
                else
                    AssociatedObject.ScrollIntoView(AssociatedObject.Items[i]);
                break;
            }
        }

    }
}
