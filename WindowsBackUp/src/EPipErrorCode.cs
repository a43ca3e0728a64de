/// <summary>
/// Error code of a stop reply; Success is zero.
/// </summary>
public enum EPipErrorCode : int
{
    Success = 0,
    Failed = 1,
}
