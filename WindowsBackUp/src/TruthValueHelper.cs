/// <summary>
/// Normalises a state name from the restore engine: trimmed and lower case, empty for null.
/// </summary>
public static class TruthValueHelper
{
    public static string Normalize(string value)
    {
        return (value ?? string.Empty).Trim().ToLowerInvariant();
    }
}
