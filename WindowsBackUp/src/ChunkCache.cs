using System;
using System.Collections.Generic;

/// <summary>
/// 快速内存缓存。线程安全。
/// </summary>
internal sealed partial class ChunkCache
{
    #region 变量
	/// <summary>
	/// Fixed pool of Radius() slots. id2Item maps each Offset to its slot, and a null value marks
	/// an evicted slot.
	/// </summary>
	private	BufferChunk[] cacheItems;
	private	Dictionary<int, BufferChunk>	id2Item;
	/// <summary>
	/// Volatile, so the unlocked check in InitIfNeeded sees true only after every field set before
	/// it is visible.
	/// </summary>
	private	volatile bool isInited = false;
	private	LayoutMetrics engine;

	private	readonly object	syncRoot = new object();

	/// <summary>
	/// Weak references let the GC reclaim shared buffers. maintainedCmnBufferRefs keeps the most
	/// recently used Margin() buffers alive.
	/// </summary>
	private	Dictionary<int, WeakReference>	key2CommonBufferWeakRef;

	/// <summary>
	/// 共用的内存区总缓存数。
	/// </summary>
	private	object	cmnBufferSyncObj;
	private	int cmnBufferCapacity;
	private	object[] maintainedCmnBufferRefs;
	/// <summary>
	/// Next slot to overwrite in the maintainedCmnBufferRefs ring.
	/// </summary>
	private	int	cmnBufferPtr;
    #endregion
    #region 构造函数
    /// <summary>
    /// 初始化本对象。
    /// </summary>
    /// <param name="engine"></param>
    public ChunkCache(LayoutMetrics engine)
	{
		this.engine = engine;
	}
    #endregion
    #region 内部方法
    /// <summary>
    /// 如果需要，初始化所有内存区。
    /// </summary>
    /// <remarks>
    /// 本方法使用Double-check Lock。
    /// </remarks>
	private	void InitIfNeeded()
	{
		if (isInited)
		{
			return;
		}

		lock (syncRoot)
		{
			if (isInited)
			{
				return;
			}

			cacheItems = new BufferChunk[engine.Radius()];
			for (int i = 0; i < engine.Radius(); i++)
			{
				cacheItems[i] = new BufferChunk();
			}

			id2Item = new Dictionary<int, BufferChunk>();

			key2CommonBufferWeakRef = new Dictionary<int, WeakReference>();

			cmnBufferSyncObj	= new object();
			cmnBufferCapacity	= engine.Spacing();
			maintainedCmnBufferRefs	= new object[engine.Margin()];

			// Set last, so that callers skipping the lock never see a half-built state.
			this.isInited = true;
		}
	}

	/// <summary>
	/// 将资源存入对应的资源项。
	/// </summary>
	/// <param name="item">资源项。</param>
	/// <param name="from">数据所在内存区。</param>
	private void StoreInItem(BufferChunk item, BufferChunk from)
	{
		item.Timestamp = DateTime.UtcNow;
		// The source is stamped as well, so both copies count as just used.
		from.Timestamp = item.Timestamp;

		item.Offset = from.Offset;
		item.Length = from.Length;
		item.Timestamp = from.Timestamp;
		// Copies exactly Width() bytes. Both Data arrays must hold at least that many, or
		// BlockCopy throws.
		Buffer.BlockCopy(from.Data, 0, item.Data, 0, engine.Width());
	}

	/// <summary>
	/// 保持对通用缓冲块的强引用，防止其被回收。
	/// </summary>
	/// <param name="obj">缓冲块。</param>
	private void HoldReference(object obj)
	{
		// The linear scan stops the same buffer from taking two ring slots.
		for (int i = 0; i < maintainedCmnBufferRefs.Length; i++)
		{
			if (maintainedCmnBufferRefs[i] == obj)
			{
				return;
			}
		}

		// Overwrites the oldest strong reference. For example, with Margin() 3, holding A, B, C
		// and then D drops A, which then survives only while something else references it.
		maintainedCmnBufferRefs[cmnBufferPtr] = obj;
		cmnBufferPtr++;
		if (cmnBufferPtr == maintainedCmnBufferRefs.Length)
		{
			cmnBufferPtr = 0;
		}
	}

	/// <summary>
	/// 映射数达到容量时，移除已被回收的通用缓冲块映射。
	/// </summary>
	private void RemoveDeadReferences()
	{
		// Purges only when the count reaches capacity, then sets capacity to twice the survivors,
		// minimum 10. For example, 7 alive gives 14, and 3 alive gives 10.
		if (key2CommonBufferWeakRef.Count >= cmnBufferCapacity)
		{
			Dictionary<int, WeakReference> alive = new Dictionary<int, WeakReference>();
			foreach (KeyValuePair<int, WeakReference> kv in key2CommonBufferWeakRef)
			{
				if (!kv.Value.IsAlive)
				{
					continue;
				}
				alive.Add(kv.Key, kv.Value);
			}

			key2CommonBufferWeakRef = alive;
			cmnBufferCapacity = Math.Max(alive.Count * 2, 10);
		}
	}
    #endregion
    #region 外部方法
    /// <summary>
    /// 将外部数据存入内存池，并刷新或无条件分配相应的项。
    /// 如果池中有项的话。
    /// </summary>
    /// <param name="chunk">数据块。</param>
    public void Store(BufferChunk chunk)
    {
        InitIfNeeded();
        lock (syncRoot)
        {
            BufferChunk selectedItem;
            // On a hit only the timestamp is refreshed. The data is not copied again.
            if (id2Item.TryGetValue(chunk.Offset, out selectedItem) && selectedItem != null)
            {
                selectedItem.Timestamp = chunk.Timestamp;
                return;
            }

            // resid对应的数据未进入缓存，则找出来最不常用的项作为新的缓存项
            int selectedItemIndex = 0;

            // Picks the least recently used slot. Only a strictly older timestamp replaces the
            // choice, so ties keep the lowest index.
            DateTime minTime = cacheItems[0].Timestamp;
            for (int i = 1; i < engine.Radius(); i++)
            {
                if (cacheItems[i].Timestamp < minTime)
                {
                    selectedItemIndex = i;
                    minTime = cacheItems[i].Timestamp;
                    continue;
                }
            }

            // 选择出来的对象
            selectedItem = cacheItems[selectedItemIndex];

            if (selectedItem.Data == null)
            {
                // A slot with null Data has never been filled, so it has no old mapping to clear.
                selectedItem.Data = new byte[engine.Width()];
            }
            else
            {
                // Must run before StoreInItem overwrites Offset. The null entry makes lookups for
                // the old offset miss until the sweep removes it.
                id2Item[selectedItem.Offset] = null;
            }

            StoreInItem(selectedItem, chunk);
            id2Item[selectedItem.Offset] = selectedItem;

            // Sweeps null entries once the map exceeds twice the pool size. For example, Radius()
            // 8 sweeps at 17 entries.
            if (id2Item.Count > engine.Radius()*2)
           {
                 RemoveOutdatedEntries();
            }
		}
	}

    /// <summary>
    /// 移除失效的映射项中，解除对通用缓冲块的相关映射关系
    /// </summary>
    private void RemoveOutdatedEntries()
	{
		// Only called under syncRoot from Store. Keys are collected first because removing during
		// enumeration throws.
		System.Collections.Generic.Dictionary<int, BufferChunk>	old = id2Item;

		System.Collections.Generic.List<int> idNeedRemoving = new System.Collections.Generic.List<int>();
		foreach (System.Collections.Generic.KeyValuePair<int, BufferChunk> kv in old)
		{
			if (kv.Value == null)
			{
				idNeedRemoving.Add(kv.Key);
			}
		}

		foreach (int k in idNeedRemoving)
		{
			old.Remove(k);
		}
	}

    /// <summary>
    /// 试图从内存池发现缓存项。
    /// </summary>
    /// <param name="resid">数据ID。</param>
    /// <param name="bFound">接收缓存数据的项。</param>
    /// <returns>是否成功。</returns>
    public bool TryLoadEntry(int resid,ref BufferChunk bFound)
    {
        // Before initialization nothing can be stored, so this returns without allocating the
        // pool.
        if (!isInited)
        {
            return false;
        }

        lock (syncRoot)
        {
            BufferChunk item;
            if (id2Item.TryGetValue(resid, out item) && null !=  item)
            {
                // bFound must already have Data of at least Width() bytes. The cached item's
                // timestamp is refreshed too.
                StoreInItem(bFound, item);
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// 将数据存入通用缓冲块。
    /// </summary>
    /// <param name="resid">数据ID。</param>
    /// <param name="srcBuffer">数据来源。</param>
    /// <param name="srcIndex">来源起始位置。</param>
    /// <param name="count">字节数。</param>
    /// <param name="copyAll">是否为完整数据。</param>
    public void StoreBuffer(int resid, byte[] srcBuffer, int srcIndex, int count, bool copyAll)
    {
        InitIfNeeded();
        // A separate lock from syncRoot, so chunk slots and shared buffers do not block each
        // other.
        lock (cmnBufferSyncObj)
        {
            WeakReference weakRef;
            WeakBuffer buffer;
            if (key2CommonBufferWeakRef.TryGetValue(resid, out weakRef))
            {
                buffer = weakRef.Target as WeakBuffer;
                if (buffer != null)
                {
                    // Data is replaced only by a larger count. Smaller writes keep the existing,
                    // longer data.
                    if (buffer.Data.Length < count)
                    {
                        buffer.SetData(srcBuffer, srcIndex, count, copyAll);
                    }
                    HoldReference(buffer);
                    return;
                }
            }

            // Purges before adding, so dead mappings do not pile up.
            RemoveDeadReferences();
            buffer = new WeakBuffer(srcBuffer, srcIndex, count, copyAll);
            key2CommonBufferWeakRef[resid] = new WeakReference(buffer);
            HoldReference(buffer);
        }
    }

    /// <summary>
    /// 查找指定缓存，并返回数据区值。
    /// </summary>
    /// <param name="resid">数据ID。</param>
    /// <param name="destBuffer">读入的目标区。</param>
    /// <param name="destIndex">期望读入位置。</param>
    /// <param name="count">期望读入字节数。</param>
    /// <param name="found">查找到的字节数。</param>
    /// <returns>是否成功。</returns>
    public bool TryReadBuffer(int resid, byte[] destBuffer, int destIndex, int count, out int found)
    {
        found = 0;
        if (!isInited)
        {
            return false;
        }

        lock (cmnBufferSyncObj)
        {
            WeakReference weakRef;
            if (!key2CommonBufferWeakRef.TryGetValue(resid, out weakRef))
            {
                return false;
            }

            WeakBuffer item = weakRef.Target as WeakBuffer;
            if (item == null)
            {
                return false;
            }

            int length = item.Data.Length;
            // Returns the full request when the buffer is long enough. A shorter buffer counts
            // only if complete. For example, Data 100 and count 150 gives found 100 if complete,
            // and false if not.
            found = count;
            if (length < count)
            {
                if (!item.IsComplete)
                {
                    return false;
                }

                found = length;
            }

            // Always reads from the start of the stored data. destBuffer needs found bytes of room
            // at destIndex.
            Buffer.BlockCopy(item.Data, 0, destBuffer, destIndex, found);
            HoldReference(item);
            return true;
        }
    }
    #endregion
    #region 内部类
    /// <summary>
    /// 通用缓冲块
    /// </summary>
	private sealed partial class WeakBuffer
	{
        #region 变量

        public byte[] Data;
        public bool IsComplete;

		#endregion

        public WeakBuffer(byte[] data, int offset, int count, bool isComplete)
        {
            SetData(data, offset, count, isComplete);
        }
	}
    #endregion
}
