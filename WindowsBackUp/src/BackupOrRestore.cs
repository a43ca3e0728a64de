/// <summary>
/// Trigger_control of a backup control message: start the boot backup, pause, continue, stop.
/// </summary>
public enum BackupOrRestore : int
{
    BackUpBoot = 1,
    Pause = 2,
    Continue = 3,
    Stop = 4,
}
