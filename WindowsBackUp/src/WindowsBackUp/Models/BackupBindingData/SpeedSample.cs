using System;

namespace WindowsBackUp.Models.BackupBindingData
{
    /// <summary>
    /// 速度样本类，用于计算备份速度
    /// </summary>
    public class SpeedSample
    {
        /// <summary>
        /// 记录时间
        /// </summary>
        public DateTime Time { get; set; }
        
        /// <summary>
        /// 记录时的已备份大小
        /// </summary>
        public long BackupedSize { get; set; }
        
        /// <summary>
        /// 计算得到的速度（字节/秒）
        /// </summary>
        public double Speed { get; set; }
    }
}
