/// <summary>
/// Scenario codes from 1004 to 1010, with gaps between them; no member is zero.
/// </summary>
public enum BackupScenario : int
{
    DeviceClone = 1004,
    PartitionRecovery = 1007,
    BackUpAndRestore = 1008,
    ApplicationMigration = 1009,
    DiskDataParse = 1010,
}
