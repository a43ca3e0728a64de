/*
 * Checks an archive path against Windows length limits, then maps the storage readiness flag and
 * error code to a result. The path check runs first, so a path that is too long reports that even
 * when storage is also unavailable.
 */
using System.IO;
using WindowsBackUp.Models.Enums;

public static class ArchivePathValidator
{
    public static bool IsPathSupported(string path)
    {
        if (string.IsNullOrWhiteSpace(path))
        {
            return false;
        }

        try
        {
            var fullPath = Path.GetFullPath(path);
            var directory = Path.GetDirectoryName(fullPath);
            // The full path must be under 260 characters and its directory under 248. A root such
            // as C:\ has no directory name, so it is rejected.
            return fullPath.Length < 260 && !string.IsNullOrEmpty(directory) && directory.Length < 248;
        }
        catch
        {
            return false;
        }
    }

    public static TaskFailure ValidateArchive(string path, bool spaceReady, ErrorCode spaceCode)
    {
        if (!IsPathSupported(path))
        {
            return new TaskFailure(ServiceResultCode.ArchivePathTooLong, ErrorCode.None);
        }
        if (!spaceReady)
        {
            return new TaskFailure(ServiceResultCode.ServiceUnavailable, ErrorCode.None);
        }
        // Only this outcome passes the storage error code through; every other result carries
        // ErrorCode.None.
        if (spaceCode != ErrorCode.None)
        {
            return new TaskFailure(ServiceResultCode.ServiceRejected, spaceCode);
        }
        return new TaskFailure(ServiceResultCode.None, ErrorCode.None);
    }
}
