using System;

/// <summary>
/// Path comparison of the file-backup page.
/// </summary>
public static class CoreLoggerHelper
{
    /// <summary>
    /// Whether two paths are on the same drive: their drive letters ("D", "D:", "D:\...") are
    /// equal, ignoring case.
    /// </summary>
    public static bool COM_IsSameDiskPath(string firstPath, string secondPath)
    {
        if (string.IsNullOrWhiteSpace(firstPath) || string.IsNullOrWhiteSpace(secondPath))
        {
            return false;
        }
        return string.Equals(firstPath.Trim().Substring(0, 1), secondPath.Trim().Substring(0, 1), StringComparison.OrdinalIgnoreCase);
    }
}
