/// <summary>
/// One file or folder of a file backup as it is stored in the backup's page list (PageJson):
/// its path, whether it is a folder, and its size in bytes (-1 until known).
/// </summary>
public sealed class FileEntry
{
    private long size = -1L;

    public string Path { get; set; }

    /// <summary>
    /// The same value as Path.
    /// </summary>
    public string FullPath
    {
        get => Path;
        set => Path = value;
    }

    public bool IsFolder { get; set; }

    public long GetSize() => size;

    public void SetSize(long value) => size = value;
}
