/// <summary>
/// File and folder counts of a restore selection, the count of entries that were skipped, and
/// the size in whole megabytes. ceg/ceh/cei/cej set them in that order.
/// </summary>
public sealed class SizeReport
{
    public int FileCount { get; private set; }
    public int DirCount { get; private set; }
    public int FailedCount { get; private set; }
    public int SizeInMegabytes { get; private set; }

    public void ceg(int value) => FileCount = value;
    public void ceh(int value) => DirCount = value;
    public void cei(int value) => FailedCount = value;
    public void cej(int value) => SizeInMegabytes = value;
}
