/// <summary>
/// Sent when the base library process exits with an error; carries its exit code.
/// </summary>
public sealed class ProcessExitMessage
{
    private readonly int exitCode;

    public ProcessExitMessage(int exitCode)
    {
        this.exitCode = exitCode;
    }

    /// <summary>
    /// Language key of the alert shown for the exit code.
    /// </summary>
    public string GetAlertTypeKey()
    {
        return "ProcessExit_" + exitCode;
    }
}
