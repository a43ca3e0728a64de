/// <summary>
/// File and folder counts of a restore selection, the count of entries that were skipped, and
/// the size in whole megabytes. Each has its setter.
/// </summary>
public sealed class SizeReport
{
    public int FileCount { get; private set; }
    public int DirCount { get; private set; }
    public int FailedCount { get; private set; }
    public int SizeInMegabytes { get; private set; }

    public void SetFileCount(int value) => FileCount = value;
    public void SetDirCount(int value) => DirCount = value;
    public void SetFailedCount(int value) => FailedCount = value;
    public void SetSizeInMegabytes(int value) => SizeInMegabytes = value;
}
