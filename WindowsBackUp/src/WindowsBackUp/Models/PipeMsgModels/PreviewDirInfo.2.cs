using System.Runtime.Serialization;

namespace WindowsBackUp.Models.PipeMsgModels
{
    /// <summary>
    /// Shares its four keys with PreviewFileInfo.
    /// </summary>
    public class PreviewDirInfo
    {
        [DataMember(Name = "name")]
        public string Name { get; set; }

        /// <summary>
        /// Held in a long, so values above int's 2,147,483,647 limit still fit.
        /// </summary>
        [DataMember(Name = "size")]
        public long Size { get; set; }

        [DataMember(Name = "path")]
        public string Path { get; set; }

        [DataMember(Name = "last_modified_time")]
        public long Last_modified_time { get; set; }
    }
}
