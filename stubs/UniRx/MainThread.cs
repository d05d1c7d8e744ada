// Stand-in for UniRx: ObserveOnMainThread.
using System;
using System.Collections.Concurrent;
using UnityEngine;

namespace UniRx
{
	public static class MainThreadExtensions
	{
		static readonly ConcurrentQueue<Action> _queue = new();
		static GameObject _pump;

		public static IObservable<T> ObserveOnMainThread<T>(this IObservable<T> source) => Observable.Create<T>(o =>
		{
			if (!_pump)
			{
				_pump = new GameObject("MainThreadDispatcher", typeof(Pump));
				GameObject.DontDestroyOnLoad(_pump);
			}
			return source.Subscribe(x => _queue.Enqueue(() => o.OnNext(x)), e => _queue.Enqueue(() => o.OnError(e)), () => _queue.Enqueue(o.OnCompleted));
		});

		class Pump : MonoBehaviour
		{
			void Update()
			{
				while (_queue.TryDequeue(out var a))
					a();
			}
		}
	}
}
