using System.Collections.Generic;
using System.Runtime.Serialization;

namespace WindowsBackUp.Models.PipeMsgModels
{
    /// <summary>
    /// The direct contents of one previewed folder, split into subfolders and files.
    /// </summary>
    public class FilePreviewChildrensInfo
    {
        [DataMember(Name = "dirs")]
        public List<PreviewDirInfo> Dirs
        {
            get { return dirs; }
            set { dirs = value; }
        }
        [DataMember(Name = "files")]
        public List<PreviewFileInfo> Files
        {
            get { return files; }
            set { files = value; }
        }
        #region 属性
        /// <summary>
        /// On a new instance both lists start empty, so a folder with no entries enumerates as
        /// empty rather than null.
        /// </summary>
        private List<PreviewDirInfo> dirs = new List<PreviewDirInfo>();
        private List<PreviewFileInfo> files = new List<PreviewFileInfo>();
        #endregion
    }
}
