/*
 * Holds two separate caches that are created on first use. The first is a fixed pool of DataBuffer
 * slots found through recordMap by offset: Store overwrites the slot with the oldest timestamp,
 * and TryGetEntry copies a hit out. The second maps int keys to CachedBuffer objects through weak
 * references, and the recentBuffers ring keeps strong references to the last few used so they
 * survive collection. Each cache has its own lock, and all sizes come from the CacheSettings given
 * at construction.
 */
using System;
using System.Collections.Generic;

internal sealed partial class EntryCache
{
    private DataBuffer[] _records;
    private Dictionary<int, DataBuffer> recordMap;
    /// <summary>
    /// Volatile because it is read outside the lock, both on Initial's fast path and in the two Try
    /// methods, which report a miss before anything has been stored.
    /// </summary>
    private volatile bool isInitial;
    private CacheSettings settings;
    /// <summary>
    /// Weak references let the collector reclaim a buffer once recentBuffers no longer holds it;
    /// dead entries stay in the map until TrimBuffers runs.
    /// </summary>
    private Dictionary<int, WeakReference> bufferMap;
    private object bufferLockObj;
    /// <summary>
    /// The map count at which TrimBuffers rebuilds the map; it changes with the number of live
    /// entries.
    /// </summary>
    private int bufferMapLimit;
    private object[] recentBuffers;
    private int recentIndex;
    private readonly object lockObj = new object();

    public EntryCache(CacheSettings cacheSettings)
    {
        settings = cacheSettings;
    }

    /// <summary>
    /// Double-checked locking: the flag is set last, so no thread sees it true before the arrays
    /// exist.
    /// </summary>
    private void Initial()
    {
        if (this.isInitial)
        {
            return;
        }
        lock (this.lockObj)
        {
            if (!this.isInitial)
            {
                // Every slot starts with null data and the default timestamp, DateTime.MinValue,
                // so empty slots are always the oldest and are filled first.
                this._records = new DataBuffer[this.settings.eph()];
                for (int i = 0; i < this.settings.eph(); i++)
                {
                    this._records[i] = new DataBuffer();
                }
                this.recordMap = new Dictionary<int, DataBuffer>();
                this.bufferMap = new Dictionary<int, WeakReference>();
                this.bufferLockObj = new object();
                this.bufferMapLimit = this.settings.epi();
                this.recentBuffers = new object[this.settings.epj()];
                this.isInitial = true;
            }
        }
    }

    public void Store(DataBuffer record)
    {
        this.Initial();
        lock (this.lockObj)
        {
            DataBuffer cached;
            // When the offset is already cached, only the timestamp is refreshed and the stored
            // data is kept.
            if (this.recordMap.TryGetValue(record.offset, out cached) && cached != null)
            {
                cached.timestamp = record.timestamp;
                return;
            }
            // Finds the oldest slot: timestamps [10:00, 09:00, 11:00] pick slot 1, and on a tie
            // the lower index wins.
            int num = 0;
            DateTime lastRequestTime = this._records[0].timestamp;
            for (int i = 1; i < this.settings.eph(); i++)
            {
                if (this._records[i].timestamp < lastRequestTime)
                {
                    num = i;
                    lastRequestTime = this._records[i].timestamp;
                }
            }
            cached = this._records[num];
            // Null data means the slot was never used, so its buffer is allocated; otherwise the
            // old offset key is set to null instead of being removed, which is what Compact later
            // clears.
            if (cached.data == null)
            {
                cached.data = new byte[this.settings.epf()];
            }
            else
            {
                this.recordMap[cached.offset] = null;
            }
            this.CopyRecord(record, cached);
            this.recordMap[cached.offset] = cached;
            // Null keys build up until the map holds more than twice the slot count: with eph() of
            // 4, Compact runs when the count reaches 9.
            if (this.recordMap.Count > this.settings.eph() * 2)
            {
                this.Compact();
            }
        }
    }

    private void Compact()
    {
        Dictionary<int, DataBuffer> dictionary = this.recordMap;
        List<int> list = new List<int>();
        foreach (KeyValuePair<int, DataBuffer> current in dictionary)
        {
            if (current.Value == null)
            {
                list.Add(current.Key);
            }
        }
        foreach (int current2 in list)
        {
            dictionary.Remove(current2);
        }
    }

    /// <summary>
    /// The caller's record must already hold a data array of at least epf() bytes, because
    /// CopyRecord writes that many into it.
    /// </summary>
    public bool TryGetEntry(int offset, ref DataBuffer record)
    {
        if (!this.isInitial)
        {
            return false;
        }
        lock (this.lockObj)
        {
            DataBuffer cached;
            if (!this.recordMap.TryGetValue(offset, out cached) || cached == null)
            {
                return false;
            }
            this.CopyRecord(cached, record);
            return true;
        }
    }

    /// <summary>
    /// Stamps the source with the current time before copying, so a hit in TryGetEntry also makes
    /// the cached slot the newest. It always copies epf() bytes, whatever length holds.
    /// </summary>
    private void CopyRecord(DataBuffer from, DataBuffer to)
    {
        from.timestamp = DateTime.UtcNow;
        to.offset = from.offset;
        to.length = from.length;
        to.timestamp = from.timestamp;
        Buffer.BlockCopy(from.data, 0, to.data, 0, this.settings.epf());
    }

    /// <summary>
    /// A buffer already in the ring is left in place; otherwise it overwrites the slot at
    /// recentIndex, which wraps around: with 3 slots, a fourth distinct buffer replaces the first.
    /// </summary>
    private void Touch(object buffer)
    {
        for (int i = 0; i < this.recentBuffers.Length; i++)
        {
            if (this.recentBuffers[i] == buffer)
            {
                return;
            }
        }
        this.recentBuffers[this.recentIndex] = buffer;
        this.recentIndex++;
        if (this.recentIndex == this.recentBuffers.Length)
        {
            this.recentIndex = 0;
        }
    }

    /// <summary>
    /// Keeps only live references, then sets the limit to twice the live count with a floor of 10:
    /// 7 live gives 14, and 3 live gives 10.
    /// </summary>
    private void TrimBuffers()
    {
        if (this.bufferMap.Count >= this.bufferMapLimit)
        {
            Dictionary<int, WeakReference> dictionary = new Dictionary<int, WeakReference>();
            foreach (KeyValuePair<int, WeakReference> current in this.bufferMap)
            {
                if (!current.Value.IsAlive)
                {
                    continue;
                }
                dictionary.Add(current.Key, current.Value);
            }
            this.bufferMap = dictionary;
            this.bufferMapLimit = Math.Max(dictionary.Count * 2, 10);
        }
    }

    public void CacheBuffer(int key, byte[] buffer, int offset, int count, bool isPartial)
    {
        this.Initial();
        lock (this.bufferLockObj)
        {
            CachedBuffer cachedBuffer;
            WeakReference reference;
            // A live entry is refilled through cmk only when its data is shorter than count, and
            // it is marked recent either way.
            if (this.bufferMap.TryGetValue(key, out reference))
            {
                cachedBuffer = reference.Target as CachedBuffer;
                if (cachedBuffer != null)
                {
                    if (cachedBuffer.Data.Length < count)
                    {
                        cachedBuffer.cmk(buffer, offset, count, isPartial);
                    }
                    this.Touch(cachedBuffer);
                    return;
                }
            }
            // Dead references are trimmed before a new entry is added, so the map does not grow
            // without bound.
            this.TrimBuffers();
            cachedBuffer = new CachedBuffer(buffer, offset, count, isPartial);
            this.bufferMap[key] = new WeakReference(cachedBuffer);
            this.Touch(cachedBuffer);
        }
    }

    public bool TryReadBuffer(int key, byte[] buffer, int offset, int count, out int read)
    {
        read = 0;
        if (!this.isInitial)
        {
            return false;
        }
        lock (this.bufferLockObj)
        {
            WeakReference reference;
            if (!this.bufferMap.TryGetValue(key, out reference))
            {
                return false;
            }
            CachedBuffer cachedBuffer = reference.Target as CachedBuffer;
            if (cachedBuffer == null)
            {
                return false;
            }
            // When the cached data is at least count bytes long, count bytes are copied. When it
            // is shorter, a partial entry returns what it has (100 cached, 300 asked for: read is
            // 100), and a full entry counts as a miss.
            int num = cachedBuffer.Data.Length;
            read = count;
            if (num < count)
            {
                if (!cachedBuffer.IsPartial)
                {
                    return false;
                }
                read = num;
            }
            Buffer.BlockCopy(cachedBuffer.Data, 0, buffer, offset, read);
            this.Touch(cachedBuffer);
        }
        return true;
    }

    private sealed partial class CachedBuffer
    {
        public byte[] Data;
        public bool IsPartial;
        /// <summary>
        /// All fields are filled through cmk, the same call CacheBuffer uses to refill an existing
        /// entry.
        /// </summary>
        public CachedBuffer(byte[] buffer, int offset, int count, bool isPartial)
        {
            this.cmk(buffer, offset, count, isPartial);
        }
    }
}
