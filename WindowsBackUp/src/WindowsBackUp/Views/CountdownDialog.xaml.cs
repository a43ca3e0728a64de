using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;

namespace WindowsBackUp.Views
{
    /// <summary>
    /// CountdownDialog.xaml 的交互逻辑
    /// </summary>
    public sealed partial class CountdownDialog : Window
    {
        private DispatcherTimer countdownTimer; //倒计时
        private int remainingSeconds = 0;
        /// <summary>
        /// Stays false unless the confirm button is clicked or the countdown expires. Closing
        /// through the window frame also leaves it false.
        /// </summary>
        private bool confirmed = false;  //点击确认取消标示
        /// <summary>
        /// Holds the plain label, because the cancel button's content is rewritten with the count.
        /// </summary>
        private string cancelText; //过渡文本

        /// <summary>
        /// 关闭前定时停止
        /// </summary>
        /// <param name="e"></param>
        protected override void OnClosed(EventArgs e)
        {
            if (countdownTimer != null)
            {
                countdownTimer.Stop();
            }

            base.OnClosed(e);
        }

        public CountdownDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Blocks until the dialog closes. Returns true only when it was confirmed, and any
        /// exception gives false.
        /// </summary>
        public static bool ShowConfirm(string text, string content, string okText, ImageSource src, int timer)
        {
            bool isSucceed = false;
            try
            {
                var msg = new CountdownDialog();
                SetStartupLocation(msg);

                msg.icon.Source = src;
                msg.messageText.Text = text;
                msg.cancelButton.Content = content;
                msg.cancelText = content;
                msg.confirmButton.Content = okText;

                // The confirm button is hidden when okText is null or empty. The cancel button is
                // always shown.
                msg.confirmButton.Visibility = string.IsNullOrEmpty(okText) ? Visibility.Collapsed : Visibility.Visible;

                msg.StartCountdown(timer);
                msg.ShowDialog();
                isSucceed = msg.confirmed;
            }
            catch
            {
                //ignored
            }

            return isSucceed;
        }

        /// <summary>
        /// Returns at once and reports no result, so expiry or confirmation here has no effect for
        /// the caller.
        /// </summary>
        public static void ShowModeless(string text, string content, string okText, ImageSource src, int timer)
        {
            try
            {
                var msg = new CountdownDialog();
                SetStartupLocation(msg);
                msg.icon.Source = src;
                msg.messageText.Text = text;
                msg.cancelButton.Content = content;
                msg.cancelText = content;
                msg.confirmButton.Content = okText;
                msg.confirmButton.Visibility = string.IsNullOrEmpty(okText) ? Visibility.Collapsed : Visibility.Visible;
                msg.StartCountdown(timer);
                msg.Show();
            }
            catch
            {
                //ignored
            }
        }

        /// <summary>
        /// 窗口启动设置，计时器启动
        /// </summary>
        /// <param name="TimerSecond"></param>
        private void StartCountdown(int TimerSecond)
        {
            // Example: 5 shows "label - (5)" and closes as confirmed on the fifth tick. A value of
            // 0 or less closes as confirmed after the first tick.
            remainingSeconds = TimerSecond;
            // 立即更改一次
            UpdateCancelText();
            // 启动计时器
            countdownTimer = new DispatcherTimer();
            countdownTimer.Interval = TimeSpan.FromSeconds(1);
            countdownTimer.Tick += Timer_Tick;
            countdownTimer.Start();
        }

        /// <summary>
        /// 计时器触发
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Timer_Tick(object sender, EventArgs e)
        {
            remainingSeconds -= 1;
            UpdateCancelText();
            //时间停止立即关闭当前窗口
            if (remainingSeconds <= 0)
            {
                // The timer is stopped before Close so no further tick runs against the closing
                // window.
                countdownTimer.Stop();
                confirmed = true;
                Close();
            }
        }

        /// <summary>
        /// 更改按钮显示文本
        /// </summary>
        private void UpdateCancelText()
        {
            if (remainingSeconds > 0)
            {
                cancelButton.Content = string.Format("{0} - ({1})", cancelText, remainingSeconds);
            }
            else
            {
                cancelButton.Content = cancelText;
            }
        }

        /// <summary>
        /// Owned by and centered on the main window when one exists and is not this window.
        /// Otherwise, or on any error, it is centered on the screen.
        /// </summary>
        private static void SetStartupLocation(Window window)
        {
            try
            {
                if (Application.Current.MainWindow != null)
                {
                    if (Application.Current.MainWindow != window)
                    {
                        window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                        window.Owner = Application.Current.MainWindow;
                    }
                    else
                    {
                        window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                    }
                }
                else
                {
                    window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                }
            }
            catch
            {
                window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }
        }

        private void ConfirmButton_Click(object sender, RoutedEventArgs e)
        {
            if (countdownTimer != null)
            {
                countdownTimer.Stop();
            }

            confirmed = true;

            this.Close();
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            if (countdownTimer != null)
            {
                countdownTimer.Stop();
            }

            confirmed = false;

            this.Close();
        }

        /// <summary>
        /// The title-row X button counts as a cancel, the same as the cancel button.
        /// </summary>
        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            if (countdownTimer != null)
            {
                countdownTimer.Stop();
            }

            confirmed = false;

            this.Close();
        }
    }
}
