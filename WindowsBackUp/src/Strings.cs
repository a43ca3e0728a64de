using WindowsBackUp.Views;

/// <summary>
/// Another name of LanguageManager.Translate for log texts.
/// </summary>
public static class Strings
{
    public static string Get(string key) => LanguageManager.Translate(key);
}
