// Stand-in for the maker's TS.MvvmLight.Interactivity.Behavior<T>, handed on to
// System.Windows.Interactivity's Behavior<T> (AssociatedObject, OnAttached, OnDetaching).
using System.Windows;

namespace TS.MvvmLight.Interactivity
{
    public abstract class Behavior<T> : System.Windows.Interactivity.Behavior<T> where T : DependencyObject
    {
    }
}
