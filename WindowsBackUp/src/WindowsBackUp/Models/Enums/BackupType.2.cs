namespace WindowsBackUp.Models.Enums
{
    public enum BackupType
	{
        /// <summary>
        /// Disk 1, Files 2, System 3; 0 is not a named type.
        /// </summary>
        Disk = 1,
        Files,
        System
    }
}
