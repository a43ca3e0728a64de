using System.Windows.Controls;
using System.Windows.Media.Effects;

namespace WindowsBackUp.Views
{
    /// <summary>
    /// The outer panel of the confirm box (MessageBoxWindow.2.xaml): a Border that casts a soft
    /// drop shadow around the dialog's content.
    /// </summary>
    public class ShadowBorder : Border
    {
        public ShadowBorder()
        {
            Effect = new DropShadowEffect { BlurRadius = 10, ShadowDepth = 0, Opacity = 0.3 };
        }
    }
}
