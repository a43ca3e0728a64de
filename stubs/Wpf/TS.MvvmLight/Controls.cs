// Stand-in for the maker's TS.MvvmLight.Common.Controls: the tray icon element and the
// keyword-click event of the client's keyword text block. The stand-in tray icon only holds its
// values; it puts no icon in the system tray.
using System.Windows;
using System.Windows.Media;

namespace TS.MvvmLight.Common.Controls
{
    public class NotifyIcon : FrameworkElement
    {
        public bool IsBlink { get; set; }

        public string Text { get; set; }

        public ImageSource Icon { get; set; }
    }

    public class KeywordRoutedEventArgs : RoutedEventArgs
    {
        public KeywordRoutedEventArgs(RoutedEvent routedEvent, string keyword) : base(routedEvent)
        {
            Keyword = keyword;
        }

        public string Keyword { get; }
    }

    public delegate void KeywordRoutedEventHandler(object sender, KeywordRoutedEventArgs e);
}
