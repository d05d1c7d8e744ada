// Stand-in for UniRx.Toolkit: ObjectPool of components.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UniRx.Toolkit
{
	public abstract class ObjectPool<T> where T : Component
	{
		readonly Queue<T> _pool = new();
		protected abstract T CreateInstance();
		protected virtual void OnBeforeRent(T instance) => instance.gameObject.SetActive(true);
		protected virtual void OnBeforeReturn(T instance) => instance.gameObject.SetActive(false);

		public T Rent()
		{
			var i = _pool.Count > 0 ? _pool.Dequeue() : CreateInstance();
			if (i != null)
				OnBeforeRent(i);
			return i;
		}

		public void Return(T instance)
		{
			if (instance is null)
				throw new ArgumentNullException(nameof(instance));
			OnBeforeReturn(instance);
			_pool.Enqueue(instance);
		}

		/// <summary>
		/// UniRx creates threshold instances per frame; this stub ignores threshold and fills at
		/// once.
		/// </summary>
		public IObservable<Unit> PreloadAsync(int preloadCount, int threshold)
		{
			while (_pool.Count < preloadCount && CreateInstance() is { } i)
				Return(i);
			return Observable.Return(Unit.Default);
		}
	}
}
