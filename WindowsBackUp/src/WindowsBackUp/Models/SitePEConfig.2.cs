using System.Windows;
using WindowsBackUp.Models.Enums;
using WindowsBackUp.Utils;

namespace WindowsBackUp.Models
{
    /// <summary>
    /// Each property holds the download settings for one recovery boot image kind and stays null
    /// until assigned.
    /// </summary>
    public class SitePEConfig
    {
        /// <summary>
        /// telriRel PE无限试用版
        /// </summary>
        public PEDownLoadConfig ValbeRia { get; set; }

        /// <summary>
        /// telriRel_network PE无限试用版
        /// </summary>
        public PEDownLoadConfig ValbeRiaNet { get; set; }

        /// <summary>
        /// PPCBing OS/文件恢复试用版
        /// </summary>
        public PEDownLoadConfig PPCBing { get; set; }
    }
}
