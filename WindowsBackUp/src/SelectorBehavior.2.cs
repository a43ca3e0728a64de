using System.Windows;
using System.Windows.Controls.Primitives;
using TS.MvvmLight.Interactivity;

public sealed class SelectorBehavior : Behavior<Selector>
{
    /// <summary>
    /// Attaches this instrance.
    /// </summary>
    protected override void OnAttached()
    {
        // All three events are marked handled, so listeners that skip handled events never see
        // them.
        AssociatedObject.Loaded += OnLoaded;
        AssociatedObject.Unloaded += OnUnloaded;
        AssociatedObject.SelectionChanged += OnSelectionChanged;
    }

    private void OnSelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
    {
        e.Handled = true;
    }

    private void OnLoaded(object sender, RoutedEventArgs e)
    {
        e.Handled = true;
    }

    /// <summary>
    /// Detaches this instance.
    /// </summary>
    protected override void OnDetaching()
    {
        // All three handlers are removed here.
        AssociatedObject.Loaded -= OnLoaded;
        AssociatedObject.Unloaded -= OnUnloaded;
        AssociatedObject.SelectionChanged -= OnSelectionChanged;
    }

    private void OnUnloaded(object sender, RoutedEventArgs e)
    {
        e.Handled = true;
    }
}
