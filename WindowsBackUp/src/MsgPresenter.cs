/// <summary>
/// Language keys of the backup-log page's messages (passed to Localizer.FindLanguageValueByKey).
/// </summary>
public static class MsgPresenter
{
    public const string TipsInfo = nameof(TipsInfo);
    public const string YesNo = nameof(YesNo);
    public const string InfoSelectLogTaskIsNull = nameof(InfoSelectLogTaskIsNull);
    public const string LogSaveSucessed = nameof(LogSaveSucessed);
    public const string LogSaveFailed = nameof(LogSaveFailed);
    public const string LogDeleteSelectTaskNull = nameof(LogDeleteSelectTaskNull);
    public const string LogDeleteNoNameTask = nameof(LogDeleteNoNameTask);
    public const string LogDeleteLocalLogTips = nameof(LogDeleteLocalLogTips);
    public const string LogDeleteAllLogTips = nameof(LogDeleteAllLogTips);
    public const string LogDeleteTipsFormat = nameof(LogDeleteTipsFormat);
    public const string LogDeleteSucessedFormat = nameof(LogDeleteSucessedFormat);
    public const string LogDeleteFailuredException = nameof(LogDeleteFailuredException);
}
