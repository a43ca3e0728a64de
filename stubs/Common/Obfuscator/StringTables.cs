// Stand-in for the obfuscator's string tables (StringResources, ExecutionGuard, ResourceLookup),
// which the obfuscator put into the client itself. Their encrypted text is not in the repository.
// The stand-in decodes nothing: every call returns the id's own digits, never decoded text.
using System.Globalization;

public static class StringResources
{
    public static string eco(int id) => id.ToString(CultureInfo.InvariantCulture);

    public static string Get(int id) => id.ToString(CultureInfo.InvariantCulture);

    public static string GetString(int id) => id.ToString(CultureInfo.InvariantCulture);

    public static string Decode(int id) => id.ToString(CultureInfo.InvariantCulture);
}

public static class ExecutionGuard
{
    public static string aup(int id) => id.ToString(CultureInfo.InvariantCulture);

    public static string GetString(int id) => id.ToString(CultureInfo.InvariantCulture);

    public static string ExcutingString(int id) => id.ToString(CultureInfo.InvariantCulture);
}

public static class ResourceLookup
{
    public static string aup(int id) => id.ToString(CultureInfo.InvariantCulture);
}
