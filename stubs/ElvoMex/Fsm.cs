// Replacement of the in-house framework org.ElvoMex: finite state machine.
using System;
using System.Collections.Generic;
using org.ElvoMex.Core.Model;

namespace org.ElvoMex.Core.FiniteStateMachine
{
	public class FSM
	{
		private readonly Dictionary<string, FSMState> _states = new();

		public FSMState Current { get; private set; }

		public void Add(FSMState state)
		{
			state.Parent = this;
			_states[state.StateName] = state;
		}

		public void Change(string name)
		{
			Current?.Exit();
			Current = _states[name];
			Log.Debug($"FSM state {name}");
			Current.Enter();
		}

		public void Update(float deltaTime) => Current?.Update(deltaTime);
	}

	// A state's jobs restart on each enter; its bindings hold only while it is current.
	public abstract class FSMState
	{
		private readonly Scheduler _scheduler = new Scheduler(true);
		private readonly List<(string name, Delegate handler)> _bindings = new();
		private Action _enter;
		private DynamicModel _boundModel;

		public virtual string StateName => GetType().Name;
		public FSM Parent { get; internal set; }
		public DynamicModel Model => Settings.Model;

		public void AddEnter(Action action) => _enter += action;
		public void AddLoop(Action action, float period, float delay = 0) => _scheduler.Add(action, period, delay, true);
		public void AddOne(Action action, float delay = 0) => _scheduler.Add(action, 0, delay, false);
		public void Bind<T>(string name, Action<T> handler) => _bindings.Add((name, handler));
		public void Bind<T1, T2>(string name, Action<T1, T2> handler) => _bindings.Add((name, handler));

		internal void Enter()
		{
			_scheduler.Reset();
			_boundModel = Model;
			foreach (var (name, handler) in _bindings)
				_boundModel.EventManager.Add(name, handler);
			_enter?.Invoke();
		}

		internal void Exit()
		{
			foreach (var (name, handler) in _bindings)
				_boundModel.EventManager.UnBind(name, handler);
		}

		internal void Update(float deltaTime) => _scheduler.Update(deltaTime);
	}
}
