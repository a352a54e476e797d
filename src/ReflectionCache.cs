/*
 * Lazily creates one BlockCache per LayoutSettings key under a lock, so concurrent callers asking
 * for equal settings receive the same instance.
 */
using System;
using System.Collections.Generic;

internal sealed class ReflectionCache
{
	private Dictionary<LayoutSettings, BlockCache> cache;

	private object locker = new object();

	internal BlockCache GetEntry(LayoutSettings b)
	{
		// A null key is rejected before the lock is taken.
		if (b == null)
		{
			throw new ArgumentNullException();
		}
		object v = locker;
		System.Threading.Monitor.Enter(v);
		try
		{
			if (cache == null)
			{
				cache = new Dictionary<LayoutSettings, BlockCache>();
			}
			if (!cache.TryGetValue(b, out var gq))
			{
				gq = (cache[b] = new BlockCache(b));
			}
			return gq;
		}
		finally
		{
			System.Threading.Monitor.Exit(v);
		}
	}
}
