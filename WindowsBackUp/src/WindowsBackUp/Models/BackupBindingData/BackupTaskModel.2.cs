using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using TS.Common.Class;
using TS.Language;
using TS.MvvmLight;
using WindowsBackUp.Manager;
using WindowsBackUp.Models.BackupDataBase;
using WindowsBackUp.Models.BackupDataServices;
using WindowsBackUp.Models.Enums;
using WindowsBackUp.Properties;
using WindowsBackUp.Views;

namespace WindowsBackUp.Models.BackupBindingData
{
    public class BackupTaskModel : ViewModelBase
    {
        /// <summary>
        /// Baseline for the next speed sample. A default DateTime means no baseline has been taken
        /// yet.
        /// </summary>
        private DateTime _lastUpdateTime;
        private long _lastBackupedSize;
        private const int MaxSpeedSamples = 10;
        public BackupTaskModel()
        {
            LanguageManager.Instance.AddLanguageChangedHandler(new EventHandler<LanguageChangedEventArgs>(Instance_LanguageChanged));
        }
        /// <summary>
        /// Sliding window of recent speeds, with the oldest at the front. Remaining time is
        /// averaged from it.
        /// </summary>
        Queue<SpeedSample> _speedSamples = new Queue<SpeedSample>();


        /// <summary>
        /// Re-raises ElapsedTime with an unchanged value so bound text is formatted again after a
        /// language switch.
        /// </summary>
        private void Instance_LanguageChanged(object sender, LanguageChangedEventArgs e)
        {
            RaisePropertyChanged("ElapsedTime");
        }

        private TaskCompleteInfo _backupTaskCompleteInfo;
        public TaskCompleteInfo BackupTaskCompleteInfo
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
        public BackupTaskState _backupTaskExcuteType;
        public int _progress;
        public BackupTaskState BackupTaskExcuteType
        {
            get { return _backupTaskExcuteType; }
            set
            {
                if (this._backupTaskExcuteType != value)
                {
                    this._backupTaskExcuteType = value;
                    RaisePropertyChanged("BackupTaskExcuteType");
                    
                    
                    // The start time is taken only on the first switch to Running. Leaving Running
                    // and coming back keeps it, until ResetTimeInfo clears it.
                    if (value == BackupTaskState.Running)
                    {
                        if (!_startTime.HasValue)
                        {
                            _startTime = DateTime.Now;
                        }
                    }

                }
            }
        }

        public int Progress
        {
            get { return this._progress; }
            set
            {
                if (this._progress != value)
                {

                    this._progress = value;
                    RaisePropertyChanged("Progress");
                }
            }
        }

        private long _backupedSize;
        private long _totalSize;
        private string _backup_Guid;
        public long BackupedSize
        {
            get { return this._backupedSize; }
            set
            {
                if (this._backupedSize != value)
                {
                    this._backupedSize = value;
                    // Progress follows BackupedSize only. Changing TotalSize alone does not
                    // recompute it.
                    RaisePropertyChanged("BackupedSize");

                    //每次更新后都重新计算进度和时间
                    UpdateProgressAndTime();
                    
                }
            }
        }

        public long TotalSize
        {
            get { return this._totalSize; }
            set
            {
                if (this._totalSize != value)
                {
                    this._totalSize = value;
                    RaisePropertyChanged("TotalSize");
                }
            }
        }

        public string Backup_Guid
        {
            get { return this._backup_Guid; }
            set
            {
                if (this._backup_Guid != value)
                {
                    this._backup_Guid = value;
                    RaisePropertyChanged("Backup_Guid");
                }
            }
        }

        #region 传输事件相关类
        #region 传输变量
        private TimeSpan _remainingTime = TimeSpan.Zero; // 剩余时间

        // 预计剩余时间
        public TimeSpan RemainingTime
        {
            get
            {
                return _remainingTime;
            }
            set
            {
                if (_remainingTime != value)
                {
                    _remainingTime = value;
                    RaisePropertyChanged("RemainingTime");
                }
            }
        }


        private TimeSpan _elapsedTime = TimeSpan.Zero;

        // 已过时间
        public TimeSpan ElapsedTime
        {
            get
            {
                return _elapsedTime;
            }
            set
            {
                _elapsedTime = value;
                RaisePropertyChanged("ElapsedTime");
            }
        }




        // 开始时间
        private DateTime? _startTime = null;
        public DateTime? StartTime
        {
            get { return this._startTime; }
            set
            {
                if (this._startTime != value)
                {
                    this._startTime = value;
                    RaisePropertyChanged("StartTime");
                }
            }
        }
        // 用于存储备份失败的原因
        private ErrorCode _failedResult;
        public ErrorCode FailedResult
        {
            get { return this._failedResult; }
            set
            {
                if (this._failedResult != value)
                {
                    this._failedResult = value;
                    RaisePropertyChanged("FailedResult");
                }
            }
        }
        private bool _isContainDocument;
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
        private int _taskIndex;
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

        #endregion

        #region 传输方法

        // 更新进度和剩余时间
        private void UpdateProgressAndTime()
        {

            if (TotalSize > 0)
            {
                // Floored, so 999 of 1000 bytes shows 99. More bytes than the total gives a value
                // over 100.
                this.Progress = (int)Math.Floor((this.BackupedSize / (double)TotalSize) * 100);
            }
            else
            {
                this.Progress = 0;
            }

            // 只有在备份进行中才更新剩余时间
            if (this._startTime.HasValue && this.BackupTaskExcuteType == BackupTaskState.Running)
            {
                UpdateTimeInfo();
            }
        }

        private void UpdateTimeInfo()
        {
            if (!StartTime.HasValue)
                return;

            DateTime now = DateTime.Now;
            ElapsedTime = (now - StartTime.Value);

            // 更新速度记录
            UpdateSpeedSamples(now);

            // 使用实际速度计算
            CalculateRemainingTimeBySpeed();
        }
        private void UpdateSpeedSamples(DateTime currentTime)
        {
            // The first call only records the baseline and adds no sample.
            if (_lastUpdateTime == default(DateTime))
            {
                _lastUpdateTime = currentTime;
                _lastBackupedSize = BackupedSize;
                return;
            }

            // 计算自上次更新以来的时间间隔（秒）
            double timeSpanInSeconds = (currentTime - _lastUpdateTime).TotalSeconds;

            // 只有当至少经过了1秒钟时才记录新的样本，避免数据抖动
            if (timeSpanInSeconds >= 1.0)
            {
                // 只有当数据量变化时才记录
                if (BackupedSize != _lastBackupedSize)
                {
                    // 计算瞬时速度（字节/秒）
                    double currentSpeed = (BackupedSize - _lastBackupedSize) / timeSpanInSeconds;

                    // 添加新的速度样本
                    _speedSamples.Enqueue(new SpeedSample
                    {
                        Time = currentTime,
                        BackupedSize = BackupedSize,
                        Speed = currentSpeed
                    });

                    // 保持队列大小不超过最大样本数
                    while (_speedSamples.Count > MaxSpeedSamples)
                    {
                        _speedSamples.Dequeue();
                    }

                    // 更新记录
                    _lastUpdateTime = currentTime;
                    _lastBackupedSize = BackupedSize;
                }
            }

        }

        // 根据平均速度计算剩余时间
        private void CalculateRemainingTimeBySpeed()
        {
            // 如果任务已完成，设置剩余时间为0
            if (Progress >= 100 || BackupedSize >= TotalSize)
            {
                RemainingTime = TimeSpan.Zero;
                return;
            }

            // 如果样本不足，使用进度比例估算
            if (_speedSamples.Count < 2)
            {
                if (Progress > 0 && ElapsedTime.TotalSeconds > 0)
                {
                    // 使用已用时间和当前进度估算剩余时间
                    double estimatedTotalTime = (ElapsedTime.TotalSeconds * 100.0) / Progress;
                    double estimatedRemainingSeconds = estimatedTotalTime - ElapsedTime.TotalSeconds;
                    RemainingTime = estimatedRemainingSeconds > 0 ?
                        TimeSpan.FromSeconds(estimatedRemainingSeconds) : TimeSpan.Zero;
                }
                else
                {
                    RemainingTime = TimeSpan.Zero;
                }
                return;
            }

            // 计算平均速度
            double averageSpeed = CalculateAverageSpeed();

            // 如果速度大于0，计算剩余时间
            if (averageSpeed > 0)
            {
                // 计算剩余字节数
                double remainingBytes = TotalSize - BackupedSize;

                // 计算预计剩余秒数
                double estimatedSeconds = remainingBytes / averageSpeed;

                // 对预估时间进行合理约束，避免极端值
                const double maxReasonableSeconds = 3600 * 24; // 最大24小时
                if (estimatedSeconds > maxReasonableSeconds)
                {
                    estimatedSeconds = maxReasonableSeconds;
                }

                RemainingTime = estimatedSeconds > 0 ? TimeSpan.FromSeconds(estimatedSeconds) : TimeSpan.Zero;
            }
            else
            {
                RemainingTime = TimeSpan.Zero;
            }
        }

        /// <summary>
        /// 计算速度计算平均值
        /// </summary>
        /// <returns>平均速度（字节/秒）</returns>
        private double CalculateAverageSpeed()
        {
            if (_speedSamples.Count == 0)
                return 0;

            // 计算简单平均值
            double averageSpeed = _speedSamples.Average(s => s.Speed);

            // 使用加权平均，越新的样本权重越高
            double weightedSum = 0;
            double weightSum = 0;

            // 转换队列为数组，以便进行权重计算
            var samples = _speedSamples.ToArray();
            for (int i = 0; i < samples.Length; i++)
            {
                // With three samples the weights are 1, 2 and 3 (sum 6), oldest first.
                int weight = i + 1; // 越新权重越大
                weightedSum += samples[i].Speed * weight;
                weightSum += weight;
            }

            // 计算加权平均
            double weightedAverage = weightSum > 0 ? weightedSum / weightSum : 0;

            // 过滤掉异常值后再次计算平均值
            var filteredSamples = _speedSamples.Where(s => Math.Abs(s.Speed - averageSpeed) < averageSpeed * 2).Select(s => s.Speed).ToArray();

            // 如果过滤后仍有样本，就用过滤后的平均值，否则用加权平均
            return filteredSamples.Length > 0 ? filteredSamples.Average() : weightedAverage;
        }

        /// <summary>
        /// Clears the start time and both displayed times, so the next switch to Running takes a
        /// fresh start. The field is written directly, so no StartTime change is raised.
        /// </summary>
        public void ResetTimeInfo()
        {
            _startTime = null;
            ElapsedTime = TimeSpan.Zero;
            RemainingTime = TimeSpan.Zero;
            _speedSamples.Clear();
            _lastUpdateTime = default(DateTime);
            _lastBackupedSize = 0;
        }
        #endregion
        #endregion
    }
}
