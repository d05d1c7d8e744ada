// Replacement of the in-house framework org.ElvoMex: models, events, settings and logging.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using log4net;
using org.ElvoMex.Core.Model;
using org.ElvoMex.Tools;
using UnityEngine.SceneManagement;

namespace org.ElvoMex.Core.Model
{
	public class EventManager
	{
		private readonly Dictionary<string, List<Delegate>> _handlers = new();

		public void Bind(string name, Action handler) => Add(name, handler);
		public void Bind<T>(string name, Action<T> handler) => Add(name, handler);
		public void Bind<T1, T2>(string name, Action<T1, T2> handler) => Add(name, handler);
		public void Bind<T1, T2, T3>(string name, Action<T1, T2, T3> handler) => Add(name, handler);
		public void UnBind(string name, Delegate handler)
		{
			if (_handlers.TryGetValue(name, out var list))
				list.Remove(handler);
		}

		internal void Add(string name, Delegate handler)
		{
			if (!_handlers.TryGetValue(name, out var list))
				_handlers[name] = list = new List<Delegate>();
			list.Add(handler);
		}

		// A handler with fewer parameters than the event ignores the rest.
		public void Invoke(string name, params object[] args)
		{
			if (!_handlers.TryGetValue(name, out var list))
				return;
			foreach (var handler in list.ToArray())
			{
				var parameters = handler.Method.GetParameters();
				var handlerArgs = parameters.Select((p, i) => i < args.Length ? args[i] :
					p.ParameterType.IsValueType ? Activator.CreateInstance(p.ParameterType) : null).ToArray();
				try
				{
					handler.DynamicInvoke(handlerArgs);
				}
				catch (TargetInvocationException e)
				{
					Log.Error($"{name} handler error: {e.InnerException}");
				}
			}
		}
	}

	public class DynamicModel
	{
		private readonly Dictionary<string, object> _values = new();

		public EventManager EventManager { get; } = new EventManager();

		public bool ContainsKey(string key) => _values.ContainsKey(key);

		public T Get<T>(string key, T defaultValue = default) =>
			_values.TryGetValue(key, out var value) && value is T result ? result : defaultValue;

		public bool GetBool(string key, bool defaultValue = false) => Convert.ToBoolean(Get<object>(key) ?? defaultValue);
		public int GetInt(string key, int defaultValue = 0) => Convert.ToInt32(Get<object>(key) ?? defaultValue);
		public long GetLong(string key, long defaultValue = 0) => Convert.ToInt64(Get<object>(key) ?? defaultValue);

		public void Set(string key, object value)
		{
			if (_values.TryGetValue(key, out var old) && Equals(old, value))
				return;
			_values[key] = value;
			Refresh(key);
		}

		public void Refresh(string key)
		{
			var value = Get<object>(key);
			Log.Debug($"{key} = {Describe(value)}");
			EventManager.Invoke(Constants.OnChanged(key), value);
		}

		// A list's items are written out: engine objects by name, plain data as its public fields and properties.
		private static string Describe(object value) => value is System.Collections.IEnumerable items and not string
			? $"[{string.Join(", ", items.Cast<object>().Select(DescribeItem))}]"
			: $"{value}";

		private static string DescribeItem(object item) => item switch
		{
			UnityEngine.Object o => o.name,
			null or System.Collections.IEnumerable => Describe(item),
			_ when item.GetType().GetMethod("ToString", Type.EmptyTypes).DeclaringType != typeof(object) => item.ToString(),
			_ => $"{{ {string.Join(", ", item.GetType().GetMembers(BindingFlags.Public | BindingFlags.Instance).Select(m => m switch
			{
				FieldInfo f => $"{f.Name} = {f.GetValue(item)}",
				PropertyInfo p when p.CanRead && p.GetIndexParameters().Length == 0 => $"{p.Name} = {p.GetValue(item)}",
				_ => null,
			}).Where(m => m != null))} }}",
		};
	}
}

namespace org.ElvoMex.Core
{
	public static class Settings
	{
		static Settings()
		{
			SceneManager.sceneUnloaded += _ => Model = new DynamicModel();
		}

		// The scene's model, new for every scene; the global one lives as long as the app.
		public static DynamicModel Model { get; private set; } = new DynamicModel();
		public static DynamicModel GlobalModel { get; } = new DynamicModel();
	}

	public static class Log
	{
		private static readonly ILog _log = LogManager.GetLogger("GAME");

		public static void Debug(object message) => _log.Debug(message);
		public static void Info(object message) => _log.Info(message);
		public static void Warn(object message) => _log.Warn(message);
		public static void Error(object message) => _log.Error(message);
	}
}
