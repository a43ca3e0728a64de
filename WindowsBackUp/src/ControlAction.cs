/// <summary>
/// Control action of a file-restore task (TaskList2/BackupTask2); None is the zero default.
/// RestoreViewModel2.ToControlAction maps the pipe command ControlAction2 onto it.
/// </summary>
public enum ControlAction : int
{
    None = 0,
    Pause = 1,
    Continue = 2,
    Cancel = 3,
    Stop = 4,
}
