/*
 * Sets Handled on the attached selector's Loaded, Unloaded and SelectionChanged events. Later
 * handlers not registered for handled events are skipped, including ancestors reached by the
 * bubbling SelectionChanged.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using TS.MvvmLight.Interactivity;

/// <summary>
/// 取消
/// </summary>
public sealed class SelectorBehavior: Behavior<Selector>
{
    protected override void OnAttached()
    {
        AssociatedObject.Loaded += OnLoaded;
        AssociatedObject.Unloaded += HandleEvent;
        AssociatedObject.SelectionChanged += HandleEvent;
    }
    void HandleEvent(object sender, RoutedEventArgs e)
    {
        e.Handled = true;
    }
    void OnLoaded(object sender, RoutedEventArgs e)
    {
        e.Handled = true;
    }
    protected override void OnDetaching()
    {
        // Removes exactly the handlers OnAttached added, so the selector stops referencing this
        // behavior.
        AssociatedObject.Loaded -= OnLoaded;
        AssociatedObject.Unloaded -= HandleEvent;
        AssociatedObject.SelectionChanged -= HandleEvent;
    }
    void HandleEvent(object sender, SelectionChangedEventArgs e)
    {
        e.Handled = true;
    }
}
