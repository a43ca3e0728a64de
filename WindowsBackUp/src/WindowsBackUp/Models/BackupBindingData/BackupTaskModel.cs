/*
 * Tracks one backup task for data binding: its status, byte counts, percent progress, elapsed time
 * and an estimate of the time left. Callers push BackupedSize and TotalSize. Each change
 * recomputes Progress. While the task is Running and has a start time, each change also refreshes
 * the elapsed time, may add a throughput sample and re-estimates the time remaining. The start
 * time is taken the first time the status becomes Running, so the status must be set before size
 * updates if time figures are wanted. A bounded queue of speed samples is shared by the sampling
 * and averaging methods. A negative TotalSize marks a total that is still being calculated.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TS.Language;

namespace WindowsBackUp.Models.BackupBindingData
{
    /// <summary>
    /// 备份任务绑定模型类
    /// 用于管理备份任务的状态、进度、速度等信息
    /// </summary>
    public class BackupTaskModel : TS.MvvmLight.ViewModelBase
    {
        #region 私有字段
        
        private Manager.TaskCompleteInfo _backupTaskCompleteInfo;
        /// <summary>
        /// These two fields are public, so writing them directly skips the change notification, and
        /// for the status it also skips the start-time capture that the property setters perform.
        /// </summary>
        public Views.TaskStatus2 _backupTaskExcuteType;
        public int _progress = 0;
        private long _backupedSize = 0;
        private long _totalSize = 0;
        private string _backup_Guid;
        private DateTime? _startTime;
        private Models.Enums.ErrorCode _failedResult;
        private bool _isContainDocument;
        private int _taskIndex;
        
        /// <summary>
        /// 速度样本队列，用于计算平均速度
        /// </summary>
        private Queue<SpeedSample> _speedSamples = new Queue<SpeedSample>();
        
        /// <summary>
        /// 最后一次更新备份大小的时间（用于速度计算）
        /// </summary>
        private DateTime _lastUpdateTime;
        
        /// <summary>
        /// 最后一次更新时的备份大小（用于速度计算）
        /// </summary>
        private long _lastBackupedSize;
        
        /// <summary>
        /// 最大速度样本数量（用于平滑计算）
        /// </summary>
        private const int MaxSpeedSamples = 10;
        
        /// <summary>
        /// 剩余时间（基于速度计算）
        /// </summary>
        private TimeSpan _remainingTime = TimeSpan.Zero;

        /// <summary>
        /// 已经用去的时间
        /// </summary>
        private TimeSpan _elapsedTime = TimeSpan.Zero;

        #endregion

        /// <summary>
        /// 构造函数，注册语言变化事件以更新时间显示
        /// </summary>
        public BackupTaskModel()
        {
            // 注册语言变化事件，以便在语言切换时更新时间显示格式
            Views.Localizer.Instance.LanguageChanged += Instance_LanguageChanged;
        }

        /// <summary>
        /// 语言变化事件处理函数
        /// 当语言发生变化时，通知时间信息属性更新，以刷新显示
        /// </summary>
        private void Instance_LanguageChanged(object sender, LanguageChangedEventArgs e)
        {
            // No stored value changes here; raising BackupTimeInfo makes any binding on that name
            // read again and reformat in the new language.
            RaisePropertyChanged("BackupTimeInfo");
        }

        /// <summary>
        /// 备份任务完成信息
        /// </summary>
        public Manager.TaskCompleteInfo BackupTaskCompleteInfo
        {
            get
            {
                return _backupTaskCompleteInfo;
            }
            set
            {
                if (_backupTaskCompleteInfo != value)
                {
                    _backupTaskCompleteInfo = value;
                    RaisePropertyChanged("BackupTaskCompleteInfo");
                }
            }
        }

        /// <summary>
        /// 备份任务(BackupTaskCompleteInfo.Task)
        /// </summary>
        public BackupDataBase.BackupTask BackupTask => BackupTaskCompleteInfo?.Task;

        /// <summary>
        /// 任务ID(BackupTaskCompleteInfo.Task.TaskId)
        /// </summary>
        public long TaskId => BackupTaskCompleteInfo?.Task?.TaskId ?? 0;

        /// <summary>
        /// 执行类型的数值(2为暂停)
        /// </summary>
        public int Task_State => (int)BackupTaskExcuteType;

        /// <summary>
        /// 是否暂停
        /// </summary>
        public bool IsPauseTask => BackupTaskExcuteType == Views.TaskStatus2.Paused;

        /// <summary>
        /// 备份任务执行类型
        /// </summary>
        public Views.TaskStatus2 BackupTaskExcuteType
        {
            get
            {
                return _backupTaskExcuteType;
            }
            set
            {
                if (_backupTaskExcuteType != value)
                {
                    // The field is assigned before the start-time check, so by the time the first
                    // size update arrives the Running status is already visible to
                    // UpdateProgressAndTime.
                    _backupTaskExcuteType = value;
                    RaisePropertyChanged("BackupTaskExcuteType");

                    // 当任务开始时，记录开始时间
                    if (value == Views.TaskStatus2.Running)
                    {
                        // The guard keeps the first start time when the status leaves Running and
                        // comes back to it. Only ResetTimeInfo clears it, so that the next Running
                        // records a fresh time.
                        if (!_startTime.HasValue)
                        {
                            _startTime = DateTime.Now;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 备份进度（0-100）
        /// </summary>
        public int Progress
        {
            get
            {
                return _progress;
            }
            set
            {
                if (_progress != value)
                {
                    _progress = value;
                    RaisePropertyChanged("Progress");
                }
            }
        }

        /// <summary>
        /// 已备份大小（字节）
        /// </summary>
        public long BackupedSize
        {
            get
            {
                return _backupedSize;
            }
            set
            {
                if (_backupedSize != value)
                {
                    _backupedSize = value;
                    RaisePropertyChanged("BackupedSize");
                    // Every change in backed-up bytes drives the progress and time recomputation.
                    // There is no timer, so elapsed and remaining time move only when a size
                    // changes.
                    UpdateProgressAndTime();
                }
            }
        }

        /// <summary>
        /// 总大小（字节）
        /// </summary>
        public long TotalSize
        {
            get
            {
                return _totalSize;
            }
            set
            {
                if (_totalSize != value)
                {
                    _totalSize = value;
                    RaisePropertyChanged("TotalSize");
                    // IsTotalSizeCalculating has no field of its own and is derived from
                    // TotalSize, so its notification has to be raised here.
                    RaisePropertyChanged("IsTotalSizeCalculating");
                    UpdateProgressAndTime();
                }
            }
        }

        /// <summary>
        /// 是否正在计算总大小
        /// </summary>
        public bool IsTotalSizeCalculating
        {
            get
            {
                // A negative total means the size is not yet known; a total of zero counts as
                // known.
                return TotalSize < 0;
            }
        }

        /// <summary>
        /// 备份任务GUID
        /// </summary>
        public string Backup_Guid
        {
            get
            {
                return _backup_Guid;
            }
            set
            {
                if (_backup_Guid != value)
                {
                    _backup_Guid = value;
                    RaisePropertyChanged("Backup_Guid");
                }
            }
        }

        /// <summary>
        /// 剩余时间（基于速度计算）
        /// </summary>
        public TimeSpan RemainingTime
        {
            get { return _remainingTime; }
            set
            {
                if (_remainingTime != value)
                {
                    _remainingTime = value;
                    RaisePropertyChanged("RemainingTime");
                }
            }
        }

        /// <summary>
        /// 已经过时间
        /// </summary>
        public TimeSpan ElapsedTime
        {
            get { return _elapsedTime; }
            set
            {
                // There is no equality check, so every assignment notifies. The notification uses
                // the BackupTimeInfo name rather than ElapsedTime, so bindings on that name
                // refresh on each update.
                _elapsedTime = value;
                RaisePropertyChanged("BackupTimeInfo");
            }
        }


        /// <summary>
        /// 备份开始时间
        /// </summary>
        public DateTime? StartTime
        {
            get { return _startTime; }
            set
            {
                if (_startTime != value)
                {
                    _startTime = value;
                    RaisePropertyChanged("StartTime");
                }
            }
        }

        /// <summary>
        /// 失败结果错误码
        /// </summary>
        public Models.Enums.ErrorCode FailedResult
        {
            get
            {
                return _failedResult;
            }
            set
            {
                if (_failedResult != value)
                {
                    _failedResult = value;
                    RaisePropertyChanged("FailedResult");
                }
            }
        }

        /// <summary>
        /// 是否包含文档
        /// </summary>
        public bool IsContainDocument
        {
            get
            {
                return _isContainDocument;
            }
            set
            {
                if (_isContainDocument != value)
                {
                    _isContainDocument = value;
                    RaisePropertyChanged("IsContainDocument");
                }
            }
        }

        /// <summary>
        /// 任务索引
        /// </summary>
        public int TaskIndex
        {
            get
            {
                return _taskIndex;
            }
            set
            {
                if (_taskIndex != value)
                {
                    _taskIndex = value;
                    RaisePropertyChanged("TaskIndex");
                }
            }
        }

        /// <summary>
        /// 更新进度和时间信息
        /// 根据已备份大小和总大小计算进度百分比，并更新时间估算
        /// </summary>
        private void UpdateProgressAndTime()
        {
            // 更新进度百分比
            if (TotalSize > 0)
            {
                // The value is truncated toward zero. For example, 1,500 of 4,000 bytes gives
                // 37.5, which becomes 37; the result reaches 100 only when BackupedSize reaches
                // TotalSize.
                Progress = (int)Math.Floor((double)BackupedSize / TotalSize * 100);
            }
            else
            {
                // A zero total, or a negative total that is still being calculated, gives 0
                // instead of dividing.
                Progress = 0;
            }

            // 更新时间信息（已经过时间、剩余时间）
            if (_startTime.HasValue && BackupTaskExcuteType == Views.TaskStatus2.Running)
            {
                // Time figures are refreshed only while the status is Running and a start time
                // exists. Size changes in any other state update Progress alone.
                UpdateTimeInfo();
            }
        }

        /// <summary>
        /// 更新时间信息
        /// 计算已经过时间，并使用速度法计算剩余时间
        /// </summary>
        private void UpdateTimeInfo()
        {
            if (!_startTime.HasValue)
            {
                return;
            }

            // One clock reading serves both the elapsed time and the sample timestamp, so the two
            // agree. ElapsedTime must be set before the estimate, because the fallback estimate
            // reads it.
            var now = DateTime.Now;
            
            // 已经过时间
            ElapsedTime = now - _startTime.Value;

            // 更新速度样本（用于速度计算）
            UpdateSpeedSamples(now);

            // 使用速度法计算剩余时间
            CalculateRemainingTimeBySpeed();
        }

        /// <summary>
        /// 更新速度样本，用于计算平均备份速度
        /// </summary>
        /// <param name="currentTime">当前时间</param>
        private void UpdateSpeedSamples(DateTime currentTime)
        {
            // 初始化上次更新时间（首次调用时）
            if (_lastUpdateTime == default(DateTime))
            {
                // The first call only records a baseline of time and size, so no speed can exist
                // until a later call that is at least one second after it.
                _lastUpdateTime = currentTime;
                _lastBackupedSize = BackupedSize;
                return;
            }

            var timeDiff = (currentTime - _lastUpdateTime).TotalSeconds;
            
            // 至少间隔1秒后才更新速度样本，避免频繁更新
            if (timeDiff >= 1.0)
            {
                // When the size has not changed, the baseline is left as it is. The next sample
                // then spans the whole stall and gives a lower speed.
                var sizeDiff = BackupedSize - _lastBackupedSize;
                if (sizeDiff != 0)
                {
                    // For example, a baseline of 0 bytes at t = 0 and 200,000,000 bytes at t = 2.5
                    // s gives 80,000,000 bytes per second. A size that shrinks gives a negative
                    // speed.
                    var speed = sizeDiff / timeDiff; // 字节/秒

                    // 添加速度样本
                    _speedSamples.Enqueue(new SpeedSample
                    {
                        Time = currentTime,
                        BackupedSize = BackupedSize,
                        Speed = speed
                    });

                    // 保持样本数量不超过最大值
                    while (_speedSamples.Count > MaxSpeedSamples)
                    {
                        // The oldest sample is dropped first, so with a limit of 10 the eleventh
                        // sample pushes out the first.
                        _speedSamples.Dequeue();
                    }

                    _lastUpdateTime = currentTime;
                    _lastBackupedSize = BackupedSize;
                }
            }
        }

        /// <summary>
        /// 使用速度计算剩余时间
        /// </summary>
        private void CalculateRemainingTimeBySpeed()
        {
            // 避免除零错误（当进度为100%时）
            if (Progress >= 100 || BackupedSize >= TotalSize)
            {
                // This branch also catches a negative TotalSize that is still being calculated,
                // whenever BackupedSize is not negative.
                RemainingTime = TimeSpan.Zero;
                return;
            }

            // 如果没有速度样本，使用整体进度计算
            if (_speedSamples.Count < 2)
            {
                if (Progress > 0)
                {
                    // With fewer than two samples, the estimate scales elapsed time by progress.
                    // For example, 60 s at 25% gives an estimated total of 240 s, leaving 180 s.
                    var elapsedSeconds = ElapsedTime.TotalSeconds;
                    if (elapsedSeconds > 0)
                    {
                        // 避免除以0：progress已确保 > 0
                        var estimatedTotalSeconds = elapsedSeconds * 100.0 / Progress;
                        var remainingSeconds = estimatedTotalSeconds - elapsedSeconds;
                        RemainingTime = remainingSeconds > 0 
                            ? TimeSpan.FromSeconds(remainingSeconds) 
                            : TimeSpan.Zero;
                        return;
                    }
                }
                RemainingTime = TimeSpan.Zero;
                return;
            }

            // 计算平均速度
            double averageSpeed = CalculateAverageSpeed();

            // A zero or negative average gives no usable estimate, so the time left is shown as
            // zero rather than as a negative or infinite span.
            if (averageSpeed > 0)
            {
                var remainingBytes = TotalSize - BackupedSize;
                // For example, 3,000,000,000 remaining bytes at 50,000,000 bytes per second gives
                // 60 s.
                var remainingSeconds = remainingBytes / averageSpeed;

                // 限制最大剩余时间为24小时，避免显示异常值
                if (remainingSeconds > 24 * 3600)
                {
                    // The estimate is capped at 86,400 s, which is one day.
                    remainingSeconds = 24 * 3600;
                }

                RemainingTime = remainingSeconds > 0 
                    ? TimeSpan.FromSeconds(remainingSeconds) 
                    : TimeSpan.Zero;
            }
            else
            {
                // 速度为0时，无法计算剩余时间
                RemainingTime = TimeSpan.Zero;
            }
        }

        /// <summary>
        /// 计算平均备份速度
        /// </summary>
        /// <returns>平均速度（字节/秒）</returns>
        private double CalculateAverageSpeed()
        {
            // An empty queue returns 0, which makes the caller report zero remaining time.
            if (_speedSamples.Count == 0)
            {
                return 0;
            }

            // 使用加权平均，最近的样本权重更大
            // 权重：从1到N递增
            double totalWeightedSpeed = 0;
            double totalWeight = 0;
            var samples = _speedSamples.ToArray();

            for (int i = 0; i < samples.Length; i++)
            {
                var weight = i + 1; // 权重从1开始递增
                totalWeightedSpeed += samples[i].Speed * weight;
                totalWeight += weight;
            }

            var weightedAverage = totalWeight > 0 ? totalWeightedSpeed / totalWeight : 0;
            
            // 优先使用筛选后样本的平均速度
            var recentSamples = _speedSamples.Where((s, i) => i >= _speedSamples.Count - 3).Select(s => s.Speed).ToArray();
            if (recentSamples.Length > 0)
            {
                // The result is the plain mean of the newest three samples, or of fewer if fewer
                // exist. For example, speeds 10, 20, 30 and 40 give (20 + 30 + 40) / 3 = 30.
                return recentSamples.Average();
            }
            
            // 没有筛选出的样本时返回加权平均速度
            return weightedAverage;
        }

        /// <summary>
        /// 重置时间信息（任务重新开始时调用）
        /// </summary>
        public void ResetTimeInfo()
        {
            // The field is set directly, so no StartTime notification is raised. The start time,
            // the two spans, the speed-sample queue and its baseline are all cleared.
            _startTime = null;
            _speedSamples.Clear();
            _lastUpdateTime = default(DateTime);
            _lastBackupedSize = 0;
            ElapsedTime = TimeSpan.Zero;
            RemainingTime = TimeSpan.Zero;
        }
    }
}
