using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace WindowsBackUp.Views
{
    /// <summary>
    ///     AboutWindow.xaml 的交互逻辑
    /// </summary>
    public sealed class TrialStatusWindow : Window, System.ComponentModel.INotifyPropertyChanged,
        System.Windows.Markup.IComponentConnector
    {
        private double usedSeconds;

        private string timerSpanText = StringResources.eco(1379991818);

        private DateTime openedAt = DateTime.UtcNow;

        private string timeTypeStr = StringResources.eco(1379991867);

        internal TrialStatusWindow RootWindow;

        internal AnimatedCounter FirstStatusIndicator;

        internal AnimatedCounter SecondStatusIndicator;

        internal AnimatedCounter ThirdStatusIndicator;

        private bool contentLoaded;

        /// <summary>
        ///     简单修改定时器文本
        /// </summary>
        public string TimerSpanText
        {
            get => timerSpanText;
            set
            {
                timerSpanText = value;
                RaisePropertyChanged(StringResources.eco(1379992307));
            }
        }

        public string TimeTypeStr
        {
            get => timeTypeStr;
            set
            {
                timeTypeStr = value;
                RaisePropertyChanged(StringResources.eco(1379992295));
            }
        }

        public double SystemUsedSeconds
        {
            get => usedSeconds;
            set
            {
                usedSeconds = value;
                RaisePropertyChanged(StringResources.eco(1379992213));
            }
        }

        public TrialStatusWindow()
        {
            InitializeComponent();
            Loaded += OnLoaded;

            long systemUsedSeconds = SystemInfo.GetInstallAgeInSeconds();

            if (systemUsedSeconds > 5_0000_0000)
            {
                //大于5亿秒 单位用小时
                SystemUsedSeconds = systemUsedSeconds / 60 / 60;
                TimeTypeStr = StringResources.eco(1379991841);
            }
            else if (systemUsedSeconds > 999_9999)
            {
                //大于999万 秒 单位用分钟
                SystemUsedSeconds = systemUsedSeconds / 60;
                TimeTypeStr = StringResources.eco(1379991855);
            }
            else
            {
                // 秒
                SystemUsedSeconds = systemUsedSeconds;
            }

            var timerStartTimestampString = AppConfig.dlk().dln();
            if (string.IsNullOrEmpty(timerStartTimestampString) ||
                !DateTime.TryParse(timerStartTimestampString, out var _) ||
                DateTime.Now.Subtract(DateTime.Parse(timerStartTimestampString)).TotalDays > 2)
            {
                timerStartTimestampString = DateTime.Now.ToString(StringResources.eco(1379992277));
                AppConfig.dlk().dlm(timerStartTimestampString);
            }

            if (DateTime.TryParse(timerStartTimestampString, out var dtTTTT))
            {
                var sss = TimeSpan.FromHours(48).Subtract(DateTime.Now.Subtract(dtTTTT));
                if (sss.TotalSeconds > 0)
                {
                    TimerSpanText = FormatTimeSpan(sss);
                }
                else
                {
                    TimerSpanText = FormatTimeSpan(TimeSpan.Zero);
                }

                StartCountdownTimer(dtTTTT);
            }
        }

        public int InstalledApplicationsCount => SystemInfo.CountInstalledPrograms();


        public double SystemUsedSizeGB => SystemInfo.GetSystemDiskTotalSize();

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            FirstStatusIndicator.StartAnimation();
            SecondStatusIndicator.StartAnimation();
            ThirdStatusIndicator.StartAnimation();
        }

        private void OnCheckBoxChecked(object sender, RoutedEventArgs e)
        {
            if (sender is CheckBox)
            {
                AppConfig.dlk().dll(false);
            }
        }

        private void OnCheckBoxUnchecked(object sender, RoutedEventArgs e)
        {
            if (sender is CheckBox)
            {
                AppConfig.dlk().dll(true);
            }
        }

        private void OnFeedbackBorderMouseDown(object sender, MouseButtonEventArgs e)
        {
            BackupEventLogger.LogElapsedSeconds(DateTime.UtcNow - openedAt);
            BackupEventLogger.LastCheckResult = true;

            //引导去反馈页面
            TSCommon.ProductLinkService.Instance().JumpLink(TSCommon.ProductLinkType.Feedback,
                StringResources.eco(1379992205));
        }

        private void StartCountdownTimer(DateTime time)
        {
            var timeSpanMax = TimeSpan.FromHours(48);

            var dispatcherTimer = new DispatcherTimer {Interval = TimeSpan.FromSeconds(1)};
            dispatcherTimer.Tick += (_, _a) =>
            {
                var timeSpan = timeSpanMax.Subtract(DateTime.Now.Subtract(time));
                if (timeSpan.TotalSeconds < 0)
                {
                    timeSpan = TimeSpan.Zero;
                }


                TimerSpanText = FormatTimeSpan(timeSpan);
            };
            dispatcherTimer.Start();
        }

        private string FormatTimeSpan(TimeSpan timeSpan)
        {
            if (timeSpan.TotalSeconds < 0)
            {
                timeSpan = TimeSpan.Zero;
            }

            var floor = (int) Math.Floor(timeSpan.TotalHours);
            return string.Format(StringResources.eco(1379992227), floor, timeSpan.Minutes, timeSpan.Seconds);
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        ///     InitializeComponent
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent()
        {
            if (contentLoaded)
            {
                return;
            }

            contentLoaded = true;
            var resourceLocater =
                new System.Uri(StringResources.eco(1379992152),
                    System.UriKind.Relative);

            System.Windows.Application.LoadComponent(this, resourceLocater);
        }


        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        internal System.Delegate CreateHandlerDelegate
            (System.Type delegateType, string handler)
        {
            return System.Delegate.CreateDelegate(delegateType, this, handler);
        }


        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [System.ComponentModel.EditorBrowsableAttribute(
            System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target)
        {
            switch (connectionId)
            {
                case 1:
                    RootWindow = (TrialStatusWindow) target;
                    break;
                case 2:
                    ((System.Windows.Controls.Border) target).MouseDown += OnFeedbackBorderMouseDown;
                    break;
                case 3:
                    FirstStatusIndicator = (AnimatedCounter) target;
                    break;
                case 4:
                    SecondStatusIndicator = (AnimatedCounter) target;
                    break;
                case 5:
                    ThirdStatusIndicator = (AnimatedCounter) target;
                    break;
                case 6:
                    ((System.Windows.Controls.CheckBox) target).Checked += OnCheckBoxChecked;
                    ((System.Windows.Controls.CheckBox) target).Unchecked += OnCheckBoxUnchecked;
                    break;
                default:
                    contentLoaded = true;
                    break;
            }
        }
    }
}
