/// <summary>
/// How a task ended; Fail is the same value as Failed.
/// </summary>
public enum CompletionKind : int
{
    Succeeded = 0,
    Failed = 1,
    Fail = Failed,
    Cancelled = 2,
}
