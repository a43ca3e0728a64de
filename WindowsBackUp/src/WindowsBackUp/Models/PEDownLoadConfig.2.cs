using System;

namespace WindowsBackUp.Models
{
    /// <summary>
    /// 很多版本的配置信息，项目名需要在页面配置，就不能在这个类定义字段名称
    /// </summary>
    public class PEDownLoadConfig
    {
        public string Version { get; set; }

        public string DownloadUrl { get; set; }

        public string FileName { get; set; }

        public ulong FileSize { get; set; }

        /// <summary>
        /// Hash text is kept as given. Its format and case are not checked here.
        /// </summary>
        public string FileMD5 { get; set; }
    }
}
