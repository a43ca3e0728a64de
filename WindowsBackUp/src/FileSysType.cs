/// <summary>
/// Whether a partition holds a Windows system.
/// </summary>
public enum FileSysType : int
{
    System_Not_Exist = 0,
    System_Exist = 1,
}
