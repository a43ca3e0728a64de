/*
 * Groups the directories and files found under one browsed path of a backup file, and is the child
 * part of FilePreviewPipeMsgReceiveInfo.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace WindowsBackUp.Models.PipeMsgModels
{
    #region FilePreviewChildrensInfo

    public class FilePreviewChildrensInfo
    {
        /// <summary>
        /// Both lists start empty, so a reply with no children reads as zero entries rather than
        /// null, unless a setter assigns null.
        /// </summary>
        private List<PreviewDirInfo> _dirs = new List<PreviewDirInfo>();
        private List<PreviewFileInfo> _files = new List<PreviewFileInfo>();

        [DataMember(Name = "dirs")]
        public List<PreviewDirInfo> Dirs { get => _dirs; set => _dirs = value; }

        [DataMember(Name = "files")]
        public List<PreviewFileInfo> Files { get => _files; set => _files = value; }
    }

    #endregion FilePreviewChildrensInfo
}
