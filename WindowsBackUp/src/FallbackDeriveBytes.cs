using System;
using System.Security.Cryptography;

/// <summary>
/// Derives key bytes with Rfc2898DeriveBytes and switches to the managed
/// PBKDF2 implementation once the framework implementation has failed.
/// </summary>
internal sealed class FallbackDeriveBytes : DeriveBytes
{
    /// <summary>
    /// Shared by all instances. Once any construction or GetBytes call fails, later instances and
    /// calls go straight to ManagedPbkdf2.
    /// </summary>
    private static volatile bool useManagedFallback;

    private DeriveBytes deriveBytes;
    private readonly byte[] key;
    private readonly byte[] salt;
    private readonly int iterations;

    public FallbackDeriveBytes(byte[] key, byte[] salt, int iterations)
    {
        this.key = key;
        this.salt = salt;
        this.iterations = iterations;

        if (!useManagedFallback)
        {
            try
            {
                deriveBytes = new Rfc2898DeriveBytes(key, salt, iterations);
            }
            catch
            {
                useManagedFallback = true;
            }
        }
        // Covers both a failed Rfc2898DeriveBytes construction and the flag having been set
        // earlier.
        if (deriveBytes == null)
        {
            deriveBytes = new ManagedPbkdf2(key, salt, iterations);
        }
    }

    public override byte[] GetBytes(int count)
    {
        byte[] found = null;

        if (!useManagedFallback)
        {
            try
            {
                found = deriveBytes.GetBytes(count);
            }
            catch
            {
                useManagedFallback = true;
            }
        }

        // must do a separate if statement
        // since the derivation above might have failed
        if (found == null)
        {
            if (!(deriveBytes is ManagedPbkdf2))
            {
                deriveBytes = new ManagedPbkdf2(key, salt, iterations);
            }
            found = deriveBytes.GetBytes(count);
        }

        return found;
    }

    /// <summary>
    /// Derivation state cannot be restarted; create a new instance instead.
    /// </summary>
    public override void Reset()
    {
        throw new NotSupportedException();
    }
}
