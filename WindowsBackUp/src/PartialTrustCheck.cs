using System;
using System.Reflection;
using System.Security;

/// <summary>
/// Evaluated once in the static constructor and cached. Any exception during the attribute scan
/// counts as a failed check.
/// </summary>
internal static class PartialTrustCheck
{
    static readonly bool isCheckPass;

    static PartialTrustCheck()
    {
        isCheckPass = isV4SecurityTransparentAwareAssemblyHelper();
    }

    static bool isV4SecurityTransparentAwareAssemblyHelper()
    {

        try
        {
                
            // Runtimes before version 4 always fail the check.
            if (System.Environment.Version.Major < 4) return false;

            Assembly t = typeof(AssemblyMarker).Assembly;
            Assembly s = typeof(System.Security.SecurityCriticalAttribute).Assembly;

            bool retval = false;

            object[] Attributes = t.GetCustomAttributes(false);

            for (int i = 0; i < Attributes.Length; i++)
            {
                object AnAttribute = Attributes[i];
                // The partial-trust attribute alone does not settle the result. Scanning
                // continues, so a later transparency attribute can still force false.
                if (AnAttribute is System.Security.AllowPartiallyTrustedCallersAttribute)
                {
                    retval = true;
                    continue;
                }
                if (AnAttribute.GetType().Assembly == s &&
                    "System.Security.SecurityTransparentAttribute".Equals(AnAttribute.GetType().FullName, StringComparison.Ordinal) &&
                    (byte)AnAttribute.GetType().GetProperty("Transparency").GetValue(AnAttribute, null) != 2)
                {
                    // Any transparency attribute whose Transparency value is not 2 fails the check
                    // at once, even if the partial-trust attribute was seen.
                    return false;
                }
            }

            return retval;

        }
        catch
        {
            return false;
        }

    }

    public static bool IsPartiallyTrusted()
    {
        return isCheckPass;
    }

}
