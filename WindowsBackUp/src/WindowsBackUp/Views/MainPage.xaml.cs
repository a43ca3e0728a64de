using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace WindowsBackUp.Views
{
    public sealed partial class SystemUsageWindow : Window, System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Text bound to the countdown display; written only through TimerSpanText so change
        /// notification fires.
        /// </summary>
        private string trialTip = string.Empty;
        /// <summary>
        /// Captured in UTC when the window is built; the duration reported on title click is
        /// measured from here, unaffected by daylight-saving shifts.
        /// </summary>
        private DateTime PageStartTime = DateTime.UtcNow;
        private string timeTypeStr = string.Empty;
        private double systemUsedSeconds;

        public SystemUsageWindow()
        {
            this.InitializeComponent();
            this.Loaded += SystemUsageWindow_Loaded;
            // Integer divisions below truncate before the result becomes a double, e.g.
            // 600,000,000 seconds gives 166,666 hours, not 166,666.67.
            long seconds = SystemInfo.GetInstallAgeInSeconds();
            if (seconds > 0x1DCD6500)
            {
                // From here SystemUsedSeconds holds whole hours; TimeTypeStr carries the unit
                // label the view shows with it.
                this.SystemUsedSeconds = seconds / 60 / 60;
                this.TimeTypeStr = "小时";
            }
            else if (seconds > 9999999l)
            {
                this.SystemUsedSeconds = seconds / 60;
                this.TimeTypeStr = "分钟";
            }
            else
            {
                // Below both thresholds the raw seconds stand and TimeTypeStr keeps its empty
                // initial value.
                this.SystemUsedSeconds = seconds;
            }

            // The trial start is stored as local-time text. It is replaced with now when it is
            // missing, unparsable or more than 2 days old, so each opening after expiry begins a
            // fresh 48-hour window.
            string timerSpanStart = AppConfig.GetInstance().GetTimerSpanStart();
            if (string.IsNullOrEmpty(timerSpanStart) ||
                 !DateTime.TryParse(timerSpanStart, out DateTime start) ||
                 DateTime.Now.Subtract(start).TotalDays > 2)
            {
                timerSpanStart = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                AppConfig.GetInstance().SaveText(timerSpanStart);
            }

            // Parsed again because timerSpanStart may just have been rewritten above.
            if (DateTime.TryParse(timerSpanStart, out DateTime _start))
            {
                TimeSpan defaultTs2 = TimeSpan.FromHours(48);
                // Remaining = 48h minus elapsed, e.g. a start 30 hours ago leaves 18 hours.
                TimeSpan _span = defaultTs2.Subtract(DateTime.Now.Subtract(_start));
                if (_span.TotalSeconds > 0)
                {
                    this.TimerSpanText = LeftTimeFormat(_span);
                }
                else
                {
                    this.TimerSpanText = LeftTimeFormat(TimeSpan.Zero);
                }

                // Started even when nothing is left; the first tick then shows zero and stops the
                // timer.
                TimerStart(_start);
            }
        }

        /// <summary>
        /// Recounted on every read and never raised through PropertyChanged, so the view only picks
        /// it up when the binding reads it.
        /// </summary>
        public int InstalledApplicationsCount
        {
            get
            {
                return SystemInfo.CountInstalledPrograms();
            }
        }

        public double SystemUsedSizeGB
        {
            get
            {
                return SystemInfo.GetSystemDiskTotalSize();
            }
        }

        /// <summary>
        /// 试用时间
        /// </summary>
        public string TimerSpanText
        {
            get
            {
                return trialTip;
            }
            set
            {
                trialTip = value;
                this.RaisePropertyChanged("TimerSpanText");
            }
        }

        public string TimeTypeStr
        {
            get
            {
                return timeTypeStr;
            }
            set
            {
                timeTypeStr = value;
                this.RaisePropertyChanged("TimeTypeStr");
            }
        }

        public double SystemUsedSeconds
        {
            get
            {
                return systemUsedSeconds;
            }
            set
            {
                systemUsedSeconds = value;
                this.RaisePropertyChanged("SystemUsedSeconds");
            }
        }

        private void SystemUsageWindow_Loaded(object sender, RoutedEventArgs e)
        {
            this.firstIndicator.StartAnimation();
            this.secondIndicator.StartAnimation();
            this.thirdIndicator.StartAnimation();
        }

        private void cbLeftNoRemind_Checked(object sender, RoutedEventArgs e)
        {
            var chk = sender as CheckBox;
            if (chk == null)
            {
                return;
            }
            // The stored flag is the inverse of the checkbox: checking "no remind" saves false.
            AppConfig.GetInstance().SaveFlagAlt(false);
        }
        private void cbLeftNoRemind_Unchecked(object sender, RoutedEventArgs e)
        {
            var chk = sender as CheckBox;
            if (chk == null)
            {
                return;
            }
            AppConfig.GetInstance().SaveFlagAlt(true);
        }

        private void titleBorder_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Reports the time since the window was built before opening the agreement link.
            BackupReports.ReportDuration(DateTime.UtcNow - this.PageStartTime);
            BackupReports.RecentlyReported = true;
            TSCommon.PidProvider.Instance().JumpLink(TSCommon.ProductLinkType.Agreement, "main-jb");
        }

        private void TimerStart(DateTime start)
        {
            TimeSpan defaultTs2 = TimeSpan.FromHours(48);

            // Declared before assignment so the Tick delegate can refer to dt and stop itself.
            DispatcherTimer dt = null;
            dt = new DispatcherTimer()
            {
                Interval = TimeSpan.FromSeconds(1),
            };
            dt.Tick += delegate
            {
                // Recomputed from the clock on every tick, so late or skipped ticks do not make
                // the countdown drift.
                TimeSpan timeSeconds = defaultTs2.Subtract(DateTime.Now.Subtract(start));
                if (timeSeconds.TotalSeconds > 0)
                {
                    this.TimerSpanText = LeftTimeFormat(timeSeconds);
                }
                else
                {
                    this.TimerSpanText = LeftTimeFormat(TimeSpan.Zero);
                    dt.Stop();
                }
            };
            dt.Start();
        }

        /// <summary>
        /// Hours come from TotalHours so they run past 24 instead of rolling into days, e.g. 1 day
        /// 2:03:04 shows 26, 3, 4. Negative spans show as zero.
        /// </summary>
        private string LeftTimeFormat(TimeSpan timeSpan)
        {
            if (timeSpan.TotalSeconds < 0)
            {
                timeSpan = TimeSpan.Zero;
            }
            int hours = (int)Math.Floor(timeSpan.TotalHours);
            return string.Format(TipString.DeclarationHoursRemind, hours, timeSpan.Minutes, timeSpan.Seconds);
        }

#pragma warning disable IDE1006 // 命名样式
        public event PropertyChangedEventHandler PropertyChanged;
#pragma warning restore IDE1006 // 命名样式

#pragma warning disable IDE1006 // 命名样式
        protected void RaisePropertyChanged(string propertyName)
#pragma warning restore IDE1006 // 命名样式
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
