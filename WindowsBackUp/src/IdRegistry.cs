using System.Collections.Generic;

/// <summary>
/// Ids of the tasks being handled; TryRegister fails for an id that is already registered, so a
/// task is handled once at a time. Safe to use from several threads.
/// </summary>
public sealed class IdRegistry
{
    private readonly HashSet<long> ids = new HashSet<long>();

    public bool TryRegister(long id)
    {
        lock (ids)
        {
            return ids.Add(id);
        }
    }

    public void Unregister(long id)
    {
        lock (ids)
        {
            ids.Remove(id);
        }
    }
}
