/*
 * Holds a disk backup request that the tool sends to the engine, made up of backup and session
 * identifiers, a type and attributes, a time, compression, target and base file paths, a size
 * setting and the disks to back up. Every property is a plain field wrapper with no validation, so
 * the caller must set each value before the object is serialized.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using WindowsBackUp.Models.Enums;

namespace WindowsBackUp.Models.PipeMsgModels
{
    public class DiskBackUpPipeMsgSendInfo
    {

        #region 成员变量

        /// <summary>
        /// Marked to be left out of the wire form, so this value stays on the sending side and the
        /// engine never receives it.
        /// </summary>
        private int triggerControl;
        private string backupGuid;
        private BackupType backupType;
        private BackUpAttr backupAttr;
        private long backupTime;
        private int compressLevel;
        private string baseBackupFilePath;
        private string backupFilePath;
        private string sessionGuid;
        /// <summary>
        /// Unsigned, so a negative value cannot be stored here, and it stays zero until set.
        /// </summary>
        private UInt64 fileSpiltSize;
        /// <summary>
        /// Unlike the list fields of the restore and file backup messages, this list starts as
        /// null, so code that adds disks must assign a list first.
        /// </summary>
        private List<BackDiskInfo> diskInfos;
        #endregion

        #region 属性

        [IgnoreDataMember]
        public int Trigger_control
        {
            get => triggerControl;
            set => triggerControl = value;
        }

        [DataMember(Name = "backup_guid")]
        public string Backup_guid
        {
            get => backupGuid;
            set => backupGuid = value;
        }

        [DataMember(Name = "backup_type")]
        public BackupType Backup_type
        {
            get => backupType;
            set => backupType = value;
        }

        [DataMember(Name = "backup_attr")]
        public BackUpAttr Backup_attr
        {
            get => backupAttr;
            set => backupAttr = value;
        }

        [DataMember(Name = "backup_time")]
        public long Backup_time
        {
            get => backupTime;
            set => backupTime = value;
        }

        [DataMember(Name = "compress_level")]
        public int Compress_level
        {
            get => compressLevel;
            set => compressLevel = value;
        }

        [DataMember(Name = "base_backup_file_path")]
        public string Base_backup_file_path
        {
            get => baseBackupFilePath;
            set => baseBackupFilePath = value;
        }

        [DataMember(Name = "backup_file_path")]
        public string Backup_file_path
        {
            get => backupFilePath;
            set => backupFilePath = value;
        }

        [DataMember(Name = "session_guid")]
        public string Session_guid
        {
            get => sessionGuid;
            set => sessionGuid = value;
        }

        [DataMember(Name = "file_spilt_size")]
        public UInt64 File_spilt_size
        {
            get => fileSpiltSize;
            set => fileSpiltSize = value;
        }

        [DataMember(Name = "disk_infos")]
        public List<BackDiskInfo> Disk_infos
        {
            get => diskInfos;
            set => diskInfos = value;
        }

        #endregion

    }

}
