using System.Collections.Generic;
using WindowsBackUp.Dialogs.FunDialogsModels;

public sealed class FileOrFolderComparer : IComparer<FileOrFolderInfo>
{
    #region IComparer<FileOrFolderInfo>

    public int Compare(FileOrFolderInfo x, FileOrFolderInfo y)
    {
        if (x.IsDirectory != y.IsDirectory)
            return y.IsDirectory.CompareTo(x.IsDirectory);

        return NativeMethods.StrCmpLogicalW(x.Name, y.Name);
    }
    #endregion
}
