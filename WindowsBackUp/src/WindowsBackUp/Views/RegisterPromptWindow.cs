using CommonRegister.Helpers;
using System;
using System.Windows;

namespace WindowsBackUp.Views
{
    public sealed partial class RegisterPromptWindow : Window
    {
        /// <summary>
        /// Stays empty when the parameterless constructor is used, so the reports below then carry
        /// an empty entry source.
        /// </summary>
        private string operateName = string.Empty;

        public RegisterPromptWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 传入打开入口参数
        /// </summary>
        /// <param name="orderEntranceSrc"></param>
        public RegisterPromptWindow(string orderEntranceSrc)
        {
            // Records where the purchase prompt was opened from and reports the page view with
            // that source.
            InitializeComponent();
            operateName = orderEntranceSrc;
            BackupReports.NavigationHistory.Add(orderEntranceSrc);
            global::AppInfo.SendReport(TrackingEvent.NoBill, PageEvent.Purchase, orderEntranceSrc);
        }

        private void OperationCancel(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult is only allowed for a window shown with ShowDialog. The report
            // code below still runs after Close.
            DialogResult = true;
            Close();

            var dictionary = new System.Collections.Generic.Dictionary<string, string>();
            dictionary.Add(TipString.OutOrderPage, operateName);
            string msg = TipString.OutOrderPurchaseTimeSecondsDefault;
            DateTime start;
            if (DateTime.TryParse(AppConfig.GetInstance().GetPurchaseStartTime(), out start))
            {
                // Elapsed minutes are truncated and 0 is reported as 1, e.g. 30 seconds gives 1. A
                // negative or unparsable time keeps the default message.
                var minutes = (int)((DateTime.Now - start).TotalMinutes);
                if (minutes >= 0) msg = string.Format(TipString.OutOrderPurchaseTimeSeconds, minutes == 0 ? 1 : minutes);
            }
            dictionary.Add(TipString.OutOrderPurchaseTime, msg);
            global::AppInfo.SendMultiLabelReport(TrackingEvent.NoBill, PageEvent.OutOrderLogin, dictionary);

            BackupReports.NavigationHistory.Add(string.Format(TipString.OutOrderPurchaseTimeSeconds, NavigationTarget.GoToGet));
            RegisterFacade.RecordPurchaseAndJump(string.Empty, string.Empty, string.Empty, (EnumBuyType)1);
        }

        private void position_KeyWordCliked(object sender, TS.MvvmLight.Common.Controls.KeywordRoutedEventArgs e)
        {
            // Closes before reporting the payment click and opening registration.
            DialogResult = true;
            Close();
            global::AppInfo.SendReport(TrackingEvent.NoBill, PageEvent.VipPayment, operateName);
            NewRegisterBuyHelper.ShowRegister();
        }
    }
}
