/*
 * Puts folders before files, then compares names with the Windows logical string compare, so
 * "file9" sorts before "file10".
 */
using System;
using System.Collections.Generic;
using WindowsBackUp.Dialogs.FunDialogsModels;

public sealed class FileOrFolderComparer: IComparer<FileOrFolderInfo>
{
    public int Compare(FileOrFolderInfo x, FileOrFolderInfo y)
    {
        if (x.IsDirectory!=y.IsDirectory)
        {
            return y.IsDirectory.CompareTo(x.IsDirectory);
        }
        var T = NativeMethods.StrCmpLogicalW(x.Name, y.Name);
        return T;
    }
}
