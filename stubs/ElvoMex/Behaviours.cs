// Replacement of the in-house framework org.ElvoMex: scheduled behaviours and binders.
using System;
using System.Collections.Generic;
using org.ElvoMex.Core.Model;
using org.ElvoMex.Core.Path;
using UnityEngine;

namespace org.ElvoMex.Core
{
	// Runs actions once after a delay, or in a loop every period after a first delay.
	internal class Scheduler
	{
		private class Job
		{
			public Action Action;
			public float Period, Delay, Left;
			public bool Loop, Done;
		}

		private readonly List<Job> _jobs = new();
		// FSM states replay their one-shot jobs on every enter, so they keep them.
		private readonly bool _keepDone;

		public Scheduler(bool keepDone = false) => _keepDone = keepDone;

		public void Add(Action action, float period, float delay, bool loop) =>
			_jobs.Add(new Job { Action = action, Period = period, Delay = delay, Left = delay, Loop = loop });

		public void Reset()
		{
			foreach (var job in _jobs)
			{
				job.Left = job.Delay;
				job.Done = false;
			}
		}

		public void Update(float deltaTime)
		{
			foreach (var job in _jobs.ToArray())
			{
				if (job.Done || (job.Left -= deltaTime) > 0)
					continue;
				if (job.Loop)
					job.Left = Math.Max(0, job.Left + job.Period);
				else
					job.Done = true;
				try
				{
					job.Action();
				}
				catch (Exception e)
				{
					Log.Error(e);
				}
			}
			if (!_keepDone)
				_jobs.RemoveAll(job => job.Done);
		}
	}

	public class SimpleBehaviourTool
	{
		private readonly Scheduler _scheduler = new Scheduler();

		public void AddLoop(Action action, float period, float delay = 0) => _scheduler.Add(action, period, delay, true);
		public void AddOne(Action action, float delay = 0) => _scheduler.Add(action, 0, delay, false);
		public virtual void Update(float deltaTime) => _scheduler.Update(deltaTime);
	}

	public class MonoBehaviourTool : MonoBehaviour
	{
		private readonly Scheduler _scheduler = new Scheduler();
		private Action _awake, _start, _enable, _destroy;
		private CPath _path;

		public DynamicModel Model => Settings.Model;
		public CPath Path
		{
			get => _path ??= CPath.Create();
			set => _path = value;
		}

		public void AddAwake(Action action) => _awake += action;
		public void AddStart(Action action) => _start += action;
		public void AddEnable(Action action) => _enable += action;
		public void AddDestroy(Action action) => _destroy += action;
		public void AddLoop(Action action, float period, float delay = 0) => _scheduler.Add(action, period, delay, true);
		public void AddOne(Action action, float delay = 0) => _scheduler.Add(action, 0, delay, false);

		protected virtual void Awake() => _awake?.Invoke();
		private void Start() => _start?.Invoke();
		private void OnEnable() => _enable?.Invoke();
		private void Update() => _scheduler.Update(Time.deltaTime);

		private void OnDestroy()
		{
			_destroy?.Invoke();
			_path?.StopPath();
		}
	}

	public class Binder : MonoBehaviourTool
	{
		private readonly List<(string name, Delegate handler)> _bound = new();

		public Binder()
		{
			AddStart(BindOnStart);
			AddDestroy(UnBindAll);
		}

		protected virtual void BindOnStart()
		{
		}

		public void AutoBind(string name, Action action)
		{
			Model.EventManager.Bind(name, action);
			_bound.Add((name, action));
		}

		public void AutoBind<T>(string name, Action<T> action)
		{
			Model.EventManager.Bind(name, action);
			_bound.Add((name, action));
		}

		private void UnBindAll()
		{
			foreach (var (name, handler) in _bound)
				Model.EventManager.UnBind(name, handler);
			_bound.Clear();
		}
	}
}
