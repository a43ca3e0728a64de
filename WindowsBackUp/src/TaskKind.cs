public enum TaskKind
{
    DeviceClone = 1004,
    PartitionRecovery = 1007,
    /// <summary>
    /// Values continue implicitly: 1008, then ApplicationMigration 1009 and DiskDataParse 1010.
    /// </summary>
    BackUpAndRestore,
    ApplicationMigration,
    DiskDataParse,
}
