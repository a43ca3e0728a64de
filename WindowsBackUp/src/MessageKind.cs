/// <summary>
/// Byte-backed, numbered by position from Info 0 to Sad 6; reordering changes values.
/// </summary>
public enum MessageKind : byte
{
    Info,
    Warn,
    PEWarn,
    Question,
    Error,
    Ok,
    Sad
}
