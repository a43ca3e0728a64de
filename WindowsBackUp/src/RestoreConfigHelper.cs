using WindowsBackUp.Helper;

/// <summary>
/// The rescue (PE) configuration of a system restore, found by BackupDiscovery, and the state
/// of the disk service.
/// </summary>
public static class RestoreConfigHelper
{
    /// <summary>
    /// The configuration found when the client started, or null.
    /// </summary>
    public static PEConfigInfo ReadPEConfigInfo()
    {
        return BackupDiscovery.GetConfig();
    }

    /// <summary>
    /// A new configuration for the Windows partition with the given mount point.
    /// </summary>
    public static PEConfigInfo CreateNewConfig(string mountPoint)
    {
        return BackupDiscovery.CreateNewConfig(mountPoint);
    }

    /// <summary>
    /// The disk the configuration was written for (its ID), or empty without a configuration.
    /// </summary>
    public static string ReadTargetDiskPath()
    {
        return BackupDiscovery.GetConfig()?.ID ?? string.Empty;
    }

    /// <summary>
    /// Reads the disks again and waits until the disk service has answered.
    /// </summary>
    public static void UpdateCurrentDiskHardwareInfos()
    {
        PipeClient.GetInstance().LoadDisksAsync().GetAwaiter().GetResult();
    }

    /// <summary>
    /// Whether no disk operation of the disk service is running.
    /// </summary>
    public static bool DiskFuncIsNotRuning()
    {
        return !PipeClient.GetInstance().IsExcuting;
    }
}
