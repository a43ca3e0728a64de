using System.Runtime.Serialization;
namespace WindowsBackUp.Helper
{
    /// <summary>
    /// 接收backupPush停止备份信息
    /// </summary>
    public class StopMessage
    {
        private string guid;
        /// <summary>
        /// The DataMember names give the snake-case keys backup_guid and trigger_control for these
        /// properties.
        /// </summary>
        [DataMember(Name = "backup_guid")]
        public string Backup_guid
        {
            get
            {
                return this.guid;
            }
            set
            {
                this.guid = value;
            }
        }
        private int trigger;
        [DataMember(Name = "trigger_control")]
        public int Trigger_control
        {
            get
            {
                return this.trigger;
            }
            set
            {
                this.trigger = value;
            }
        }
    }
}
