using WindowsBackUp.Language.Constant;

namespace WindowsBackUp.Models.Enums
{
    /// <summary>
    /// UNKNOWN sits at -1; 0 is REMOVEABLE and 1 is FIXED.
    /// </summary>
    public enum MeidaType
    {
        [ErrorDescription(-1, LangKeySet.FAILED_UNKONW)]
        UNKNOWN = -1,
        [ErrorDescription(0, LangKeySet.Removeable)]
        REMOVEABLE = 0,
        [ErrorDescription(1, LangKeySet.Fixed)]
        FIXED = 1
    }
}
