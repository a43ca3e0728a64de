/// <summary>
/// Reasons a copy can fail; Duplicate is zero, so an unset value reads as Duplicate.
/// </summary>
public enum CopyErrorKind : int
{
    Duplicate = 0,
    PathNotExist = 1,
    NoPermission = 2,
    Unknown = 3,
}
