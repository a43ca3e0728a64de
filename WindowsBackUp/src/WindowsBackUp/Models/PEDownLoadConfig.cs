/*
 * Holds the version, download address, file name, expected size and MD5 hash of the boot
 * environment image.
 */
namespace WindowsBackUp.Models
{
    public class PEDownLoadConfig
    {
        public string Version { get; set; }
        public string DownloadUrl { get; set; }
        public string FileName { get; set; }
        public ulong FileSize { get; set; }
        public string FileMD5 { get; set; }
    }
}
