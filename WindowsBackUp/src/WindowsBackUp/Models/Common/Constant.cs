namespace WindowsBackUp.Models.Common
{
    /// <summary>
    /// Fixed names of the client: the backup image extension, the settings file beside the
    /// client, and the names of the bcbu/dcbu channel of SharedMemoryPipeClient ({0} is the
    /// client's process id, or the application name where the caller passes it first).
    /// </summary>
    public static class Constant
    {
        public const string BackupExtensionStr = ".bsb";
        public const string ConfigFile = "lanconfig.ini";
        public const string ApplicationName = "WindowsBackUp";
        public const string Pipe_Name_Bcbu = "Bcbu_";
        public const string Pipe_Name_Dcbu = "Dcbu_{0}_";
        public const string File_Name_Bcbu = "Bcbu_File_{0}";
        public const string File_Name_Dcbu = "Dcbu_File_{0}";
        public const string File_WriteReady_Bcbu = "Bcbu_WriteReady_{0}";
        public const string File_ReadReady_Dcbu = "Dcbu_ReadReady_{0}";
    }
}
