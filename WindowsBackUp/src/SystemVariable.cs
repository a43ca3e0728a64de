using System;
using System.IO;

/// <summary>
/// Values of the running system.
/// </summary>
public static class SystemVariable
{
    /// <summary>
    /// Drive letter of the Windows folder, without colon, e.g. "C".
    /// </summary>
    public static string SystemDiskLetter => Path.GetPathRoot(Environment.GetFolderPath(Environment.SpecialFolder.Windows)).Substring(0, 1);
}
