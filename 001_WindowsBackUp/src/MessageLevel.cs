/// <summary>
/// Byte-backed message kinds running from Info (0) to Sad (6).
/// </summary>
public enum MessageLevel : byte
{
    Info = 0,
    Warn = 1,
    PEWarn = 2,
    Question = 3,
    Error = 4,
    Ok = 5,
    Sad = 6,
}
