/// <summary>
/// Language names used for the rescue environment.
/// </summary>
public enum LanguageType : int
{
    EN_US = 0,
    ZH_CN = 1,
    ZH_TW = 2,
}
