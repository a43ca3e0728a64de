namespace ObvoTia.Helpers
{
    /// <summary>
    /// Declares no members.
    /// </summary>
    public class ProcessAdminStarter
    {
    }
}
