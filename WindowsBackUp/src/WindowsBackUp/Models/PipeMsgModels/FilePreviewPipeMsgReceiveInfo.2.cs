using System.Runtime.Serialization;

namespace WindowsBackUp.Models.PipeMsgModels
{
    /// <summary>
    /// One folder level of a file preview: the path being shown and what sits directly inside it.
    /// </summary>
    public class FilePreviewPipeMsgReceiveInfo
    {
        [DataMember(Name = "current_path")]
        public string Current_path
        {
            get { return current_path; }
            set { current_path = value; }
        }
        [DataMember(Name = "childrens")]
        public FilePreviewChildrensInfo Childrens
        {
            get { return childrens; }
            set { childrens = value; }
        }
        private string current_path;
        /// <summary>
        /// Starts as an empty object, so Childrens.Dirs and Childrens.Files can be reached on a new
        /// instance.
        /// </summary>
        private FilePreviewChildrensInfo childrens = new FilePreviewChildrensInfo();

    }
}
