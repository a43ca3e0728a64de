using System.Windows;
using System.Windows.Controls;

namespace WindowsBackUp.Views
{
    public sealed partial class MainWindow3 : Window
    {
        /// <summary>
        /// Layout and all named controls come from the XAML; no code-behind wiring is done here.
        /// </summary>
        public MainWindow3()
        {
            InitializeComponent();
        }
    }

}
