/// <summary>
/// Task control commands: start, pause, continue, stop and send; None is the zero default.
/// </summary>
public enum ControlAction2 : int
{
    None = 0,
    Start = 1,
    Paused = 2,
    Continue = 3,
    Stop = 4,
    Send = 5,
}
