/// <summary>
/// Property names of the usage events sent after an image import.
/// </summary>
public static class ParameterDictKeyShowTheSend
{
    public const string ImportInfo = "import_info";
    public const string ImportFail = "import_fail";
    public const string Duration = "duration";
    public const string Duration_num = "duration_num";
}
