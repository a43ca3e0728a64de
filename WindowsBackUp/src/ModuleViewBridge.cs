using TS.MvvmLight.Messaging;
using WindowsBackUp.Models.Enums;

/// <summary>
/// Tells the pages to load their disk and partition data again (MsgType.UpdateDisk).
/// </summary>
public sealed class ModuleViewBridge
{
    public static ModuleViewBridge Instance { get; } = new ModuleViewBridge();

    private ModuleViewBridge()
    {
    }

    /// <summary>
    /// The data argument is not needed by the pages; they read the disks themselves.
    /// </summary>
    public void UpdateViewData(object data)
    {
        Messenger.Default.Send<MsgType>(MsgType.UpdateDisk, MsgType.UpdateDisk);
    }
}
