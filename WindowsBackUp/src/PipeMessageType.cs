/// <summary>
/// Data_type of a backup reply from the base library: progress notification, pause or
/// continue acknowledgement, and the final result.
/// </summary>
public enum PipeMessageType : int
{
    Notification = 2,
    Pause_or_continue = 3,
    Continue = 4,
    Exception = 8,
}
