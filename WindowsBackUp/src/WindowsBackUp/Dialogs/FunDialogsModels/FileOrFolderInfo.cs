using System;

namespace WindowsBackUp.Dialogs.FunDialogsModels
{
    /// <summary>
    /// One entry of the file browser: name, full path, whether it is a folder, size in bytes,
    /// extension (files only) and last write time (UTC).
    /// </summary>
    public class FileOrFolderInfo
    {
        public string Name { get; set; }

        public string FullPath { get; set; }

        public bool IsDirectory { get; set; }

        public long Size { get; set; }

        public string Extension { get; set; }

        public DateTime ModifyTime { get; set; }
    }
}
