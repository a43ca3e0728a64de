/// <summary>
/// Where an archive came from: import, archive list, task or other; Import is zero.
/// </summary>
public enum ArchiveSource : int
{
    Import = 0,
    Archive = 1,
    Task = 2,
    Else = 3,
    None = 4,
}
