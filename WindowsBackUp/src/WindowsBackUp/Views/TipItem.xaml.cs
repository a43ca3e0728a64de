using System.Windows;
using WindowsBackUp.Models.Enums;

namespace WindowsBackUp.Views
{
    public sealed partial class BackupTipWindow : Window
    {
        public BackupTipWindow()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// 备份名称
        /// </summary>
        public string BackupName { get; set; } = string.Empty;

        public TaskTipEnum TaskTipType { get; set; }

        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// CheckDetail is sent as both message and token, so only recipients registered with that
        /// token receive it.
        /// </summary>
        private void CheckDetailBtn_Click(object sender, RoutedEventArgs e)
        {
            // 定义消息类型为“跳转到任务详情界面”
            TS.MvvmLight.Messaging.Messenger.Default.Send(MsgType.CheckDetail, MsgType.CheckDetail);
            this.Close();
        }
    }
}
