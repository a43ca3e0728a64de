/// <summary>
/// Excuting is 1 and Finish 2; a default 0 matches neither.
/// </summary>
public enum ExecutionPhase
{
    Excuting = 1,
    Finish
}
