/*
 * Describes one file listed while browsing a backup file, with the same four fields as
 * PreviewDirInfo: name, size, path and last modified time.
 */
using System.Runtime.Serialization;

namespace WindowsBackUp.Models.PipeMsgModels
{
    #region PreviewFileInfo

    public class PreviewFileInfo
    {
        private string _name;
        /// <summary>
        /// Size in bytes, held as a long so files larger than the range of int fit.
        /// </summary>
        private long _size;
        private string _path;
        /// <summary>
        /// A plain long. Compare it only with values from the same sender, since the class does not
        /// say how it maps to a date.
        /// </summary>
        private long _lastModifiedTime;

        /// <summary>
        /// 文件名称
        /// </summary>
        [DataMember(Name = "name")]
        public string Name { get => _name; set => _name = value; }

        /// <summary>
        /// 文件大小，字节计量
        /// </summary>
        [DataMember(Name = "size")]
        public long Size { get => _size; set => _size = value; }

        /// <summary>
        /// 文件路径
        /// </summary>
        [DataMember(Name = "path")]
        public string Path { get => _path; set => _path = value; }

        /// <summary>
        /// 文件修改的UTC时间
        /// </summary>
        [DataMember(Name = "last_modified_time")]
        public long Last_modified_time { get => _lastModifiedTime; set => _lastModifiedTime = value; }
    }

    #endregion PreviewFileInfo
}
