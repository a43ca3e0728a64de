/// <summary>
/// Process name of the base library (BaseLib.exe); the first start argument.
/// </summary>
public static class ConstHelper
{
    public const string BaseLibName = "BaseLib";
}
