using System;
using System.Windows;
using System.Windows.Controls;

namespace WindowsBackUp.Views
{
    public sealed partial class AboutWindow : Window
    {
        public AboutWindow()
        {
            InitializeComponent();
        }

        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            // Opens the 官网 link through the shared PidProvider instance.
            TSCommon.PidProvider.Instance().JumpLink(TSCommon.ProductLinkType.官网, String.Empty);
        }

        private void RootWindow_Loaded(object sender, RoutedEventArgs e)
        {
            var window = this;


            // The hyperlink text comes from the same provider as the link target and is fetched
            // each time the window loads.
            window.AddressRun.Text = TSCommon.PidProvider.Instance().GetHomeAddressForAboutShow();
        }
    }
}
