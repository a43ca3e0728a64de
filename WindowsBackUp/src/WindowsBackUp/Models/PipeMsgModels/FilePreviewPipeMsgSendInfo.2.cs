using System.Runtime.Serialization;

namespace WindowsBackUp.Models.PipeMsgModels
{
    /// <summary>
    /// The snake_case Name strings, not the property names, are the keys sent to the service.
    /// </summary>
    public class FilePreviewPipeMsgSendInfo
    {
        [DataMember(Name = "backup_file_path")]
        public string Backup_file_path { get; set; }

        [DataMember(Name = "query_dir")]
        public string Query_dir { get; set; }
    }
}
