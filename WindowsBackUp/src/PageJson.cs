using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

/// <summary>
/// The stored send data of a file backup (BackupMsgSendInfo) carries, beside the request JSON,
/// the list of chosen files and folders in a "pages" array: path, whether it is a folder, and
/// its size in bytes (-1 while unknown). Text that is no JSON object has no pages.
/// </summary>
public static class PageJson
{
    private const string PagesName = "pages";
    private const string PathName = "path";
    private const string FolderName = "is_folder";
    private const string SizeName = "size";

    /// <summary>
    /// The request JSON with the entries as its pages; JSON that is no object is returned as it
    /// is.
    /// </summary>
    public static string SerializePages(string json, IEnumerable<FileEntry> entries)
    {
        JObject root = ParseObject(json);
        if (root == null)
        {
            return json;
        }
        root[PagesName] = new JArray((entries ?? Enumerable.Empty<FileEntry>())
            .Where(e => e != null && !string.IsNullOrWhiteSpace(e.Path))
            .Select(e => new JObject
            {
                [PathName] = e.Path,
                [FolderName] = e.IsFolder,
                [SizeName] = e.GetSize(),
            }));
        return root.ToString(Newtonsoft.Json.Formatting.None);
    }

    /// <summary>
    /// New request JSON that keeps the pages of the earlier stored text.
    /// </summary>
    public static string ReplacePages(string json, string stored)
    {
        return SerializePages(json, ParsePages(stored));
    }

    /// <summary>
    /// Whether the stored text has a pages array.
    /// </summary>
    public static bool IsPageArray(string stored)
    {
        return ParseObject(stored)?[PagesName] is JArray;
    }

    /// <summary>
    /// The entries of the pages array; none when there is no such array.
    /// </summary>
    public static IReadOnlyList<FileEntry> ParsePages(string stored)
    {
        List<FileEntry> entries = new List<FileEntry>();
        if (ParseObject(stored)?[PagesName] is JArray pages)
        {
            foreach (JObject page in pages.OfType<JObject>())
            {
                string path = (string)page[PathName];
                if (string.IsNullOrWhiteSpace(path))
                {
                    continue;
                }
                FileEntry entry = new FileEntry { Path = path, IsFolder = (bool?)page[FolderName] ?? false };
                entry.SetSize((long?)page[SizeName] ?? -1L);
                entries.Add(entry);
            }
        }
        return entries;
    }

    /// <summary>
    /// Known sizes by path, ignoring case; entries without a size are left out and the first of
    /// two equal paths wins.
    /// </summary>
    public static Dictionary<string, long> ToSizeDictionary(string stored)
    {
        Dictionary<string, long> sizes = new Dictionary<string, long>(StringComparer.OrdinalIgnoreCase);
        foreach (FileEntry entry in ParsePages(stored))
        {
            if (entry.GetSize() >= 0 && !sizes.ContainsKey(entry.Path))
            {
                sizes.Add(entry.Path, entry.GetSize());
            }
        }
        return sizes;
    }

    /// <summary>
    /// The stored size of a path; for the only path of a task without a stored size, the task's
    /// stored total; otherwise null (unknown).
    /// </summary>
    public static long? ResolveSize(Dictionary<string, long> sizes, string path, int pathCount, double storedTotal)
    {
        if (sizes != null && path != null && sizes.TryGetValue(path, out long size))
        {
            return size;
        }
        if (pathCount == 1 && storedTotal >= 0)
        {
            return (long)storedTotal;
        }
        return null;
    }

    private static JObject ParseObject(string json)
    {
        if (string.IsNullOrWhiteSpace(json))
        {
            return null;
        }
        try
        {
            return JToken.Parse(json) as JObject;
        }
        catch (Newtonsoft.Json.JsonException)
        {
            return null;
        }
    }
}
