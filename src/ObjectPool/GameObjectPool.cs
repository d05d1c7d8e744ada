/*
 * Pools Unity components of one prefab on top of UniRx's ObjectPool. Init, or the two-argument
 * constructor, supplies the prefab and parent, and the base pool calls CreateInstance whenever it
 * has no item to hand out. Items that implement IDisposable are disposed before they go back into
 * the pool.
 */
using System;
using UniRx.Toolkit;
using UnityEngine;
using Object = UnityEngine.Object;

namespace SolreTec.ObjectPool
{
	public class GameObjectPool<T> : ObjectPool<T> where T : Component
	{
		protected Transform _parent;
		protected T _prefab;

		public GameObjectPool()
		{
		}

		public GameObjectPool(T prefab, Transform parent) : this()
		{
			Init(prefab, parent);
		}

		public void Init(T prefab, Transform parent)
		{
			_parent = parent;
			_prefab = prefab;
		}

		protected override T CreateInstance()
		{
			// With no prefab set, the pool hands out null instead of instantiating anything.
			return _prefab != null ? Object.Instantiate(_prefab, _parent) : default;
		}

		protected override void OnBeforeReturn(T instance)
		{
			if (instance is IDisposable disposable)
				disposable.Dispose();
			base.OnBeforeReturn(instance);
		}
	}
}
