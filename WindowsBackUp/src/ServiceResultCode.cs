/// <summary>
/// Outcome of a service call: none, archive path too long, unavailable, or rejected.
/// </summary>
public enum ServiceResultCode : int
{
    None = 0,
    ArchivePathTooLong = 1,
    ServiceUnavailable = 2,
    ServiceRejected = 3,
}
