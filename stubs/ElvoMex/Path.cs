// Replacement of the in-house framework org.ElvoMex: timed paths of steps and easing.
using System;
using System.Collections.Generic;
using org.ElvoMex.Core.MonoBehaviours;
using UnityEngine;

namespace org.ElvoMex.Core.Path
{
	// A queue of steps (waits, actions, tweens) run one after another over frames.
	public class CPath
	{
		private static readonly List<CPath> _running = new();
		private readonly Queue<Func<float, bool>> _steps = new();
		private int _generation;

		public static CPath Create() => new CPath();

		public CPath Wait(float seconds)
		{
			var left = seconds;
			return Enqueue(deltaTime => (left -= deltaTime) <= 0);
		}

		public CPath Action(Action action) => Enqueue(_ =>
		{
			action();
			return true;
		});

		// Calls onProgress with 0..1 each frame over the duration.
		public CPath Tween(float duration, Action<float> onProgress)
		{
			var elapsed = 0f;
			return Enqueue(deltaTime =>
			{
				elapsed += deltaTime;
				var t = duration > 0 ? Mathf.Clamp01(elapsed / duration) : 1f;
				onProgress(t);
				return t >= 1f;
			});
		}

		public void Clear()
		{
			_steps.Clear();
			_generation++;
		}

		public void StopPath() => Clear();

		private CPath Enqueue(Func<float, bool> step)
		{
			_steps.Enqueue(step);
			if (!_running.Contains(this))
			{
				CPathRunner.Ensure();
				_running.Add(this);
			}
			return this;
		}

		private void Tick(float deltaTime)
		{
			while (_steps.Count > 0)
			{
				var generation = _generation;
				if (!_steps.Peek()(deltaTime))
					return;
				if (generation == _generation)
					_steps.Dequeue();
				deltaTime = 0;
			}
		}

		internal static void TickAll(float deltaTime)
		{
			foreach (var path in _running.ToArray())
			{
				try
				{
					path.Tick(deltaTime);
				}
				catch (Exception e)
				{
					path.Clear();
					Log.Error(e);
				}
			}
			_running.RemoveAll(path => path._steps.Count == 0);
		}

		internal static void ClearAll() => _running.Clear();
	}
}

namespace org.ElvoMex.Core.MonoBehaviours
{
	// Hidden object that ticks every running path once a frame.
	public class CPathRunner : MonoBehaviour
	{
		private static CPathRunner _instance;

		internal static void Ensure()
		{
			if (_instance)
				return;
			org.ElvoMex.Core.Path.CPath.ClearAll();
			var host = new GameObject("CPathRunner");
			DontDestroyOnLoad(host);
			_instance = host.AddComponent<CPathRunner>();
		}

		private void Update() => org.ElvoMex.Core.Path.CPath.TickAll(Time.deltaTime);
	}
}
