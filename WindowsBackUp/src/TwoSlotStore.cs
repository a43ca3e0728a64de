/// <summary>
/// The preview query of a restore that is sent and awaited. A new query replaces the awaited
/// one, which is handed back so that its folder stops showing as loading.
/// </summary>
public sealed class TwoSlotStore
{
    private readonly object sync = new object();
    private BackupItem2 first;

    /// <summary>
    /// Makes a query for the folder queryDir of the archive the awaited one and returns it; the
    /// query it replaces is given in previous. A blank archive path gives null and changes
    /// nothing.
    /// </summary>
    public BackupItem2 AddItemWithPrevious(string archivePath, string queryDir, out BackupItem2 previous)
    {
        previous = null;
        if (string.IsNullOrWhiteSpace(archivePath))
        {
            return null;
        }
        BackupItem2 item = new BackupItem2(0L, archivePath, queryDir ?? string.Empty);
        lock (sync)
        {
            previous = first;
            first = item;
            return item;
        }
    }

    /// <summary>
    /// The awaited query is answered: nothing is awaited any more, and the next query to send is
    /// returned, which is none, since every new query is sent when it is added.
    /// </summary>
    public BackupItem2 RotateItems()
    {
        lock (sync)
        {
            first = null;
            return first;
        }
    }

    public BackupItem2 GetFirstItem()
    {
        lock (sync)
        {
            return first;
        }
    }

    public void ClearItems()
    {
        lock (sync)
        {
            first = null;
        }
    }
}
