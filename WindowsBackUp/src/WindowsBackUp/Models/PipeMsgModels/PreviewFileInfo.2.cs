using System.Runtime.Serialization;

namespace WindowsBackUp.Models.PipeMsgModels
{
    public class PreviewFileInfo
    {
        [DataMember(Name = "name")]
        public string Name { get; set; }

        [DataMember(Name = "size")]
        public long Size { get; set; }

        [DataMember(Name = "path")]
        public string Path { get; set; }

        /// <summary>
        /// Kept as a raw long; this class does no time conversion.
        /// </summary>
        [DataMember(Name = "last_modified_time")]
        public long Last_modified_time { get; set; }
    }
}
