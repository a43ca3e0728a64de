/// <summary>
/// Two stages, running (1) and finished (2); no member is zero, so the default value has no name.
/// </summary>
public enum ExecutionStage : int
{
    Excuting = 1,
    Finish = 2,
}
