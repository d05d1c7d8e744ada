/*
 * Keeps one GameObjectPool per key and creates it on the first Rent for that key, so the prefab
 * getter runs once per key. Items must be rented and returned under the same key.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SolreTec.ObjectPool
{
	public class PoolObjectList<TKey, TPoolable> where TPoolable : Component
	{
		private readonly Dictionary<TKey, GameObjectPool<TPoolable>> _pools;
		private readonly Func<TKey, TPoolable> _prefabGetter;
		private readonly Transform _parent;
		
		public PoolObjectList(Transform parent, Func<TKey, TPoolable> prefabGetter)
		{
			_pools = new Dictionary<TKey, GameObjectPool<TPoolable>>();
			_parent = parent;
			_prefabGetter = prefabGetter;
		}

		public TPoolable Rent(TKey key)
		{
			// The prefab is fixed when the pool is created, even if the getter would later return
			// a different one for this key.
			if (!_pools.TryGetValue(key, out var pool))
			{
				pool = _pools[key] = new GameObjectPool<TPoolable>();
				pool.Init(_prefabGetter(key), _parent);
			}
			
			var instance = pool?.Rent();
			// Unity's bool check skips reparenting when the rented item or the parent is null or
			// destroyed.
			if (instance && _parent)
				instance.transform.SetParent(_parent);
			return instance;
		}

		public TPoolable Rent(TKey key, Transform needParent)
		{
			if (!_pools.TryGetValue(key, out var pool))
			{
				pool = _pools[key] = new GameObjectPool<TPoolable>();
				// New instances are still instantiated under _parent and only afterwards moved to
				// needParent.
				pool.Init(_prefabGetter(key), _parent);
			}

			var instance = pool?.Rent();
			if (instance && needParent)
				instance.transform.SetParent(needParent);
			return instance;
		}

		public void Return(TKey key, TPoolable item)
		{
			// An item whose key never had a pool is ignored, not destroyed.
			if (_pools.TryGetValue(key, out var pool))
				pool.Return(item);
		}
		
	} // class
}
