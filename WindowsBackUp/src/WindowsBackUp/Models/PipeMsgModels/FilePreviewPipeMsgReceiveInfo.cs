/*
 * Answers a browse request with the path that was looked at and the child directories and files
 * found there.
 */
using System.Runtime.Serialization;

namespace WindowsBackUp.Models.PipeMsgModels
{
    #region FilePreviewPipeMsgReceiveInfo

    public class FilePreviewPipeMsgReceiveInfo
    {
        private string _currentPath;
        /// <summary>
        /// Created up front, so Childrens.Dirs and Childrens.Files can be read on a freshly built
        /// instance without a null check, since both of those lists also start empty.
        /// </summary>
        private FilePreviewChildrensInfo _childrens = new FilePreviewChildrensInfo();

        /// <summary>
        /// 当前访问路径
        /// </summary>
        [DataMember(Name = "current_path")]
        public string Current_path { get => _currentPath; set => _currentPath = value; }

        /// <summary>
        /// 子项目
        /// </summary>
        [DataMember(Name = "childrens")]
        public FilePreviewChildrensInfo Childrens { get => _childrens; set => _childrens = value; }
    }

    #endregion FilePreviewPipeMsgReceiveInfo
}
