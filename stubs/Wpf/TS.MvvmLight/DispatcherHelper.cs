// Stand-in for the maker's TS.MvvmLight.Threading.DispatcherHelper: runs an action on the UI
// dispatcher (the application's), either waiting for it or queueing it.
using System;
using System.Windows;
using System.Windows.Threading;

namespace TS.MvvmLight.Threading
{
    public static class DispatcherHelper
    {
        public static void SyncRunOnUI(Action action)
        {
            Dispatcher dispatcher = Application.Current.Dispatcher;
            if (dispatcher.CheckAccess())
            {
                action();
            }
            else
            {
                dispatcher.Invoke(action);
            }
        }

        public static DispatcherOperation AsyncRunOnUI(Action action) => Application.Current.Dispatcher.BeginInvoke(action);
    }
}
