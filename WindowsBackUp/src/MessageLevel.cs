/// <summary>
/// Byte-backed message kinds running from Info (0) to Sad (6). Warning, One, Information, Success
/// and Complete are other names of Warn, Warn, Info, Ok and Ok.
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
    Warning = Warn,
    One = Warn,
    Information = Info,
    Success = Ok,
    Complete = Ok,
}
