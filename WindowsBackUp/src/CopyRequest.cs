using System;

internal sealed class CopyRequest
{
    private readonly bool Cancelled;
    private readonly BigNumber Current;
    private readonly BigNumber Proposed;

    /// <summary>
    /// Proposed comes before current; GetSource returns proposed and GetTarget current. Neither may
    /// be null.
    /// </summary>
    public CopyRequest(bool cancelled, BigNumber proposed, BigNumber current)
    {
        Cancelled = cancelled;
        Proposed = proposed ?? throw new ArgumentNullException(nameof(proposed));
        Current = current ?? throw new ArgumentNullException(nameof(current));
    }

    public bool GetReadOnlyFlag()
    {
        return Cancelled;
    }

    public BigNumber GetSource()
    {
        return Proposed;
    }

    public BigNumber GetTarget()
    {
        return Current;
    }
}
