namespace WindowsBackUp.Helper
{
    /// <summary>
    /// PE 还原配置: written as JSON beside a backup for the rescue environment. ID is the fixed
    /// guid of the disk, GuidFileName the name of the marker file that finds the disk again,
    /// BackupFilePath the image to restore and PELanguageKey the language of the rescue
    /// environment.
    /// </summary>
    public class PEConfigInfo
    {
        public string ID { get; set; }

        public string GuidFileName { get; set; }

        public string BackupFilePath { get; set; }

        public string PELanguageKey { get; set; }
    }
}
