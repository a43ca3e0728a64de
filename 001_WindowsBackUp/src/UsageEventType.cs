/// <summary>
/// Byte-backed categories of usage events, numbered 0 to 18 without gaps, covering crash rate, user
/// profile, backup, restore and task log actions.
/// </summary>
public enum UsageEventType : byte
{
    CrashRate = 0,
    UserProfile = 1,
    StorySale = 2,
    BreakPoint_Trans = 3,
    RegisterData = 4,
    Create = 5,
    TaskBannerOpr = 6,
    TaskBackup = 7,
    TaskBanner = 8,
    IntoArchiveManagement = 9,
    InputOpr = 10,
    OSRestore = 11,
    DiskRestore = 12,
    CreatePE = 13,
    ActiveBackup = 14,
    FileSourceManagement = 15,
    FileBackupSettings = 16,
    FileRestore = 17,
    TaskLog = 18,
}
