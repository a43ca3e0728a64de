using System.Collections.Generic;
using WindowsBackUp.Models.Enums;
using System.Windows.Media.Effects;
using System.Runtime.Serialization;
using System.Windows.Interactivity;

namespace WindowsBackUp.Models.PipeMsgModels
{
    /// <summary>
    /// Settings for one disk backup job. The engine matches each field by its DataMember name, so
    /// the names must stay exactly as written.
    /// </summary>
    public class DiskBackUpPipeMsgSendInfo
    {

        [DataMember(Name = "trigger_control")]
        public int Trigger_control
        {
            get { return trigger_control; }
            set { trigger_control = value; }
        }
        [DataMember(Name = "backup_guid")]
        public string Backup_guid
        {
            get { return backup_guid; }
            set { backup_guid = value; }
        }
        [DataMember(Name = "backup_type")]
        public BackupType Backup_type
        {
            get { return backup_type; }
            set { backup_type = value; }
        }
        [DataMember(Name = "backup_attr")]
        public BackUpAttr Backup_attr
        {
            get { return backup_attr; }
            set { backup_attr = value; }
        }
        [DataMember(Name = "backup_time")]
        public long Backup_time
        {
            get { return backup_time; }
            set { backup_time = value; }
        }
        [DataMember(Name = "compress_level")]
        public int Compress_level
        {
            get { return compress_level; }
            set { compress_level = value; }
        }
        /// <summary>
        /// Kept separate from backup_file_path so that both paths can travel in the same message.
        /// </summary>
        [DataMember(Name = "base_backup_file_path")]
        public string Base_backup_file_path
        {
            get { return base_backup_file_path; }
            set { base_backup_file_path = value; }
        }
        [DataMember(Name = "backup_file_path")]
        public string Backup_file_path
        {
            get { return backup_file_path; }
            set { backup_file_path = value; }
        }
        [DataMember(Name = "session_guid")]
        public string Session_guid
        {
            get { return session_guid; }
            set { session_guid = value; }
        }
        /// <summary>
        /// A long, so split sizes above the int range fit. The wire name must keep this exact
        /// spelling, or the engine will not find the field.
        /// </summary>
        [DataMember(Name = "file_spilt_size")]
        public long File_spilt_size
        {
            get { return file_spilt_size; }
            set { file_spilt_size = value; }
        }
        /// <summary>
        /// Unlike the list fields in the other messages, this one starts as null, so assign it
        /// before sending.
        /// </summary>
        [DataMember(Name = "disk_infos")]
        public List<BackDiskInfo> Disk_infos
        {
            get { return disk_infos; }
            set { disk_infos = value; }
        }
        #region 属性字段
        private int trigger_control;
        private string backup_guid;
        private BackupType backup_type;
        /// <summary>
        /// Enum values travel as whatever the serializer emits for them, so renumbering BackUpAttr
        /// or BackupType changes what the engine receives.
        /// </summary>
        private BackUpAttr backup_attr;
        private long backup_time;
        private int compress_level;
        private string base_backup_file_path;
        private string backup_file_path;
        private string session_guid;
        private long file_spilt_size;
        private List<BackDiskInfo> disk_infos;
        #endregion
    }
}
