/// <summary>
/// Command word of a PipeMsg sent to the disk service. Where a command has a counterpart in
/// WindowsBackUp.Models.Enums.PipeMsgCmd it carries the same number; the others use numbers
/// that PipeMsgCmd leaves free.
/// </summary>
public enum PipeCommand : int
{
    PipeMsg_CMD_ReadLDM = 9,
    PipeMsg_CMD_DiskClone2 = 21,
    PipeMsg_CMD_SetStartDisk = 24,
    PipeMsg_CMD_RecoveryCLSID = 25,
    PipeMsg_CMD_Cmd_OnlyOfflineDisk = 26,
    PipeMsg_CMD_LinkedSpaceWin11Tips = 27,
    PipeMsg_CMD_McisNotInform = 28,
    PipeMsg_Cmd_LaunchIPE = 29,
    PipeMsg_CMD_OnlineDiskState = 30,
    PipeMsg_CMD_Clean = 31,
    PipeMsg_CMD_CheckFileSystem = 33,
    PipeMsg_CMD_VolumeNumberGet = 37,
    PipeMsg_CMD_CmdDeleteBitLocker = 39,
    PipeMsg_CMD_CmdExScanDiskPartFiles = 50,
    PipeMsg_Cmd_DiskClonePortable = 53,
    PipeMsg_Cmd_SetPlatform = 63,
    PipeMsg_CMD_Win11ReadyUpdate = 70,
}
