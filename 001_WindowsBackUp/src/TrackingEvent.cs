/// <summary>
/// Byte-backed, numbered 0 to 14 by position; append new members only.
/// </summary>
public enum TrackingEvent : byte
{
    CrashRate,
    UserProfile,
    StorySale,
    BreakPoint_Trans,
    RegisterData,
    Create,
    TaskBannerOpr,
    TaskBackup,
    TaskBanner,
    IntoArchiveManagement,
    InputOpr,
    OSRestore,
    DiskRestore,
    CreatePE,
    ActiveBackup
}
