using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// The paths chosen in a restore preview, compared without case. A chosen folder stands for
/// everything below it.
/// </summary>
public sealed class ExcludedPathSet
{
    private static readonly char[] Separators = { '\\', '/' };

    private readonly SortedSet<string> paths = new SortedSet<string>(StringComparer.OrdinalIgnoreCase);

    public void Clear()
    {
        paths.Clear();
    }

    public bool HasPaths()
    {
        return paths.Count > 0;
    }

    /// <summary>
    /// Adds the path when selected is true and removes it otherwise; blank paths are ignored.
    /// </summary>
    public void SetPath(string path, bool selected)
    {
        if (string.IsNullOrWhiteSpace(path))
        {
            return;
        }
        if (selected)
        {
            paths.Add(path);
        }
        else
        {
            paths.Remove(path);
        }
    }

    public bool Contains(string path)
    {
        return path != null && paths.Contains(path);
    }

    /// <summary>
    /// Whether a chosen path lies below the given folder.
    /// </summary>
    public bool HasMatchingPath(string path)
    {
        if (string.IsNullOrEmpty(path))
        {
            return paths.Count > 0;
        }
        string folder = path.TrimEnd(Separators);
        return paths.Any(p => p.Length > folder.Length
            && p.StartsWith(folder, StringComparison.OrdinalIgnoreCase)
            && Array.IndexOf(Separators, p[folder.Length]) >= 0);
    }

    public IEnumerable<string> GetSortedPaths()
    {
        return paths.ToList();
    }

    public IReadOnlyCollection<string> ToArray()
    {
        return paths.ToArray();
    }
}
