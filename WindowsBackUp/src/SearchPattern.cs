/// <summary>
/// File search patterns.
/// </summary>
public static class SearchPattern
{
    public const string All = "*";
}
