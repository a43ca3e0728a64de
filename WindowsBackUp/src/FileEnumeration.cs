using System;
using System.IO;

/// <summary>
/// Path checks and path parts.
/// </summary>
public static class FileEnumeration
{
    /// <summary>
    /// Longest file path Windows accepts (MAX_PATH without the terminating null).
    /// </summary>
    private const int MaxFilePath = 259;

    /// <summary>
    /// Longest directory path (room is left for an 8.3 file name).
    /// </summary>
    private const int MaxDirectoryPath = 247;

    /// <summary>
    /// Whether a file can be created at the path: not blank and not too long.
    /// </summary>
    public static bool IsValidFilePath(string filePath)
    {
        return !string.IsNullOrWhiteSpace(filePath) && filePath.Length <= MaxFilePath;
    }

    /// <summary>
    /// Whether a folder can be created at the path: not blank and not too long.
    /// </summary>
    public static bool IsValidDirectoryPath(string directoryPath)
    {
        return !string.IsNullOrWhiteSpace(directoryPath) && directoryPath.Length <= MaxDirectoryPath;
    }

    /// <summary>
    /// The parent folder of the path, or the path itself when it has none.
    /// </summary>
    public static string GetParentDirectory(string path)
    {
        if (string.IsNullOrEmpty(path))
        {
            return path;
        }
        try
        {
            return Path.GetDirectoryName(path.TrimEnd('\\', '/')) ?? path;
        }
        catch (ArgumentException)
        {
            return path;
        }
    }

    /// <summary>
    /// The root (drive) of the path, or the path itself when it has none.
    /// </summary>
    public static string GetPathRoot(string path)
    {
        if (string.IsNullOrEmpty(path))
        {
            return path;
        }
        try
        {
            string root = Path.GetPathRoot(path);
            return string.IsNullOrEmpty(root) ? path : root;
        }
        catch (ArgumentException)
        {
            return path;
        }
    }

    /// <summary>
    /// The file name part of the path.
    /// </summary>
    public static string GetFileName(string path)
    {
        return Path.GetFileName(path);
    }
}
