/// <summary>
/// Language keys of the backup page's messages (passed to LanguageManager.Translate).
/// </summary>
public static class ResAutoHelper
{
    public const string MsgBoxINFORMATION = nameof(MsgBoxINFORMATION);
    public const string MsgBoxPLEASE_SELECT = nameof(MsgBoxPLEASE_SELECT);
    public const string MsgBoxCANCEL = nameof(MsgBoxCANCEL);
    public const string MsgBoxCISSUE_NO = nameof(MsgBoxCISSUE_NO);
    public const string MsgBoxBLACKUP_TASK_TIPS_04 = nameof(MsgBoxBLACKUP_TASK_TIPS_04);
    public const string MsgBoxSYSTEM_BACKUP_TIPS = nameof(MsgBoxSYSTEM_BACKUP_TIPS);
    public const string MsgBoxDISK_BACKUP_TIPS = nameof(MsgBoxDISK_BACKUP_TIPS);
    public const string LBLSTR_SELECTED_A_FILE = nameof(LBLSTR_SELECTED_A_FILE);
    public const string LBLSTR_THE_SELECTED_PATH = nameof(LBLSTR_THE_SELECTED_PATH);
    public const string LBLSTR_ERROR_MESSAGE01 = nameof(LBLSTR_ERROR_MESSAGE01);
    public const string LBLSTR_DRIVE_OFFLINE = nameof(LBLSTR_DRIVE_OFFLINE);
    public const string LBLSTR_TARGET_DISK = nameof(LBLSTR_TARGET_DISK);
    public const string LBLSTR_CALCULATING_ = nameof(LBLSTR_CALCULATING_);
}
