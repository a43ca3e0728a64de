/// <summary>
/// Outcome reported for an operation; Cancel is the same value as Cancelled.
/// </summary>
public enum ReportKind : int
{
    Success = 0,
    Failed = 1,
    Cancelled = 2,
    Cancel = Cancelled,
}
