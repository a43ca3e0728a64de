using System;
using System.IO;

/// <summary>
/// Path checks and path parts (cnm/cnn/cno/ibv/cnp are the obfuscated names the callers use).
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
    public static bool cnm(string filePath)
    {
        return !string.IsNullOrWhiteSpace(filePath) && filePath.Length <= MaxFilePath;
    }

    /// <summary>
    /// Whether a folder can be created at the path: not blank and not too long.
    /// </summary>
    public static bool cnn(string directoryPath)
    {
        return !string.IsNullOrWhiteSpace(directoryPath) && directoryPath.Length <= MaxDirectoryPath;
    }

    /// <summary>
    /// The parent folder of the path, or the path itself when it has none.
    /// </summary>
    public static string cno(string path)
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
    public static string ibv(string path)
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
    public static string cnp(string path)
    {
        return Path.GetFileName(path);
    }
}
