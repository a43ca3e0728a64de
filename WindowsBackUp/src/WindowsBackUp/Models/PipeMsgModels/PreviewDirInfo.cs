/*
 * Describes one directory listed while browsing a backup file: its name, size, path and last
 * modified time.
 */
using System.Runtime.Serialization;

namespace WindowsBackUp.Models.PipeMsgModels
{
    #region PreviewDirInfo

    public class PreviewDirInfo
    {
        private string _name;
        /// <summary>
        /// The size is in bytes, according to its summary, and is held as a long so large directory
        /// totals fit.
        /// </summary>
        private long _size;
        private string _path;
        /// <summary>
        /// Stored as a plain long rather than a DateTime; the class does not fix its unit, so any
        /// conversion to a date must match what the sender writes.
        /// </summary>
        private long _lastModifiedTime;

        /// <summary>
        /// 目录名称
        /// </summary>
        [DataMember(Name = "name")]
        public string Name { get => _name; set => _name = value; }

        /// <summary>
        /// 目录大小，字节计量
        /// </summary>
        [DataMember(Name = "size")]
        public long Size { get => _size; set => _size = value; }

        /// <summary>
        /// 目录路径
        /// </summary>
        [DataMember(Name = "path")]
        public string Path { get => _path; set => _path = value; }

        /// <summary>
        /// 目录修改的UTC时间
        /// </summary>
        [DataMember(Name = "last_modified_time")]
        public long Last_modified_time { get => _lastModifiedTime; set => _lastModifiedTime = value; }
    }
}

#endregion PreviewDirInfo
