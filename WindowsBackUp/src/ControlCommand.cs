/// <summary>
/// Control word (control_cmd) of a request to the base library. The numbers follow
/// ControlAction2: 0 normal, 1 start a request, 2 pause, 3 continue, 4 stop, 5 send a control
/// message whose trigger is in the payload.
/// </summary>
public enum ControlCommand : int
{
    Normal = 0,
    BasicLib_PipeStatus_Normal = Normal,
    Start = 1,
    Request = Start,
    DiskBackUp = Start,
    DiskCount = Start,
    CONTROL_CMD_BACKUP_CREATE = Start,
    StartPreviewBackupFile = Start,
    Pipe_control_message = Start,
    Pause = 2,
    Continue = 3,
    Cancel = 4,
    Exit = Cancel,
    TaskControl = 5,
}
