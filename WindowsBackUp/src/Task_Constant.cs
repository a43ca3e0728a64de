/// <summary>
/// Values of the file enumeration: the Win32 access-denied error and the "." and ".." entries
/// that are skipped.
/// </summary>
public static class Task_Constant
{
    public const int ERROR_ACCESS_DENIED = 5;
    public const string FILE_PERSONAL = ".";
    public const string FILE_INFO = "..";
}
