/*
 * Wraps a Dictionary behind one private lock, so a check and its change happen together in TryAdd,
 * AddOrUpdate and TryRemove. Count reads the dictionary without taking the lock. Keys, Values and
 * enumeration return copies taken under the lock.
 * The store has no removal without an out value except Clear, and it exposes the
 * read-only dictionary interface to consumers.
 */
using System.Collections.Generic;

/// <summary>
/// 线程安全的字典
/// </summary>
public sealed class LockedDictionary<TKey, TValue> : IReadOnlyDictionary<TKey, TValue>
{
    private readonly Dictionary<TKey, TValue> _dictionary;
    /// <summary>
    /// The one monitor shared by every locked member, so all locked calls run one after another.
    /// </summary>
    private readonly object _lock = new object();

    public LockedDictionary()
    {
        _dictionary = new Dictionary<TKey, TValue>();
    }

    /// <summary>
    /// The comparer decides key equality; with StringComparer.OrdinalIgnoreCase, "Job" and "job"
    /// are the same key.
    /// </summary>
    public LockedDictionary(IEqualityComparer<TKey> comparer)
    {
        _dictionary = new Dictionary<TKey, TValue>(comparer);
    }

    public bool IsThreadSafe()
    {
        return true;
    }

    public int Count
    {
        get
        {
            return _dictionary.Count;
        }
    }

    public TValue this[TKey key]
    {
        get
        {
            // Throws KeyNotFoundException for a missing key; TryGetValue is the non-throwing
            // lookup.
            lock (_lock)
            {
                return _dictionary[key];
            }
        }
        set
        {
            lock (_lock)
            {
                // Adds the key if it is new and overwrites it if it exists.
                _dictionary[key] = value;
            }
        }
    }

    public IEnumerable<TKey> Keys
    {
        get
        {
            lock (_lock)
            {
                return new List<TKey>(_dictionary.Keys);
            }
        }
    }

    public IEnumerable<TValue> Values
    {
        get
        {
            lock (_lock)
            {
                return new List<TValue>(_dictionary.Values);
            }
        }
    }

    public bool ContainsKey(TKey key)
    {
        lock (_lock)
        {
            return _dictionary.ContainsKey(key);
        }
    }

    public bool TryAdd(TKey key, TValue value)
    {
        lock (_lock)
        {
            // The check and the Add happen under one lock, so two callers can't both add the same
            // key; the loser gets false and the first value is kept.
            bool notContains = !_dictionary.ContainsKey(key);
            if (notContains)
            {
                _dictionary.Add(key, value);
            }
            return notContains;
        }
    }

    /// <summary>
    /// Returns true when the key was new and false when an existing value was replaced.
    /// </summary>
    public bool AddOrUpdate(TKey key, TValue value)
    {
        lock (_lock)
        {
            bool notContains = !_dictionary.ContainsKey(key);
            if (notContains)
            {
                _dictionary.Add(key, value);
            }
            else
            {
                _dictionary.Remove(key);
                // Re-entering the lock inside TryAdd is allowed because Monitor locks are
                // reentrant, and the key was just removed, so this add always succeeds.
                TryAdd(key, value);
            }
            return notContains;
        }
    }

    public bool TryGetValue(TKey key, out TValue value)
    {
        lock (_lock)
        {
            return _dictionary.TryGetValue(key, out value);
        }
    }

    public bool TryRemove(TKey key, out TValue value)
    {
        lock (_lock)
        {
            // On a miss, value is left as default(TValue) and false is returned.
            bool contains = _dictionary.TryGetValue(key, out value);
            if (contains)
            {
                _dictionary.Remove(key);
            }
            return contains;
        }
    }

    public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
    {
        // Enumerates a copy taken under the lock, so later changes to the dictionary are not seen.
        lock (_lock)
        {
            return new List<KeyValuePair<TKey, TValue>>(_dictionary).GetEnumerator();
        }
    }

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }

    public void Clear()
    {
        lock (_lock)
        {
            _dictionary.Clear();
        }
    }
}
