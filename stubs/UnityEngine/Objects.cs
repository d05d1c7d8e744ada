// Stand-in for the Unity engine: objects, components, life cycle, frame loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using static System.Reflection.BindingFlags;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public class Object
	{
		internal bool _dead;
		public virtual string name { get; set; }
		public static implicit operator bool(Object o) => o is not null && !o._dead;
		public static bool operator ==(Object a, Object b) => a ? (object)a == b : !b;
		public static bool operator !=(Object a, Object b) => !(a == b);
		public override bool Equals(object o) => o is Object u ? this == u : o is null && !this;
		public override int GetHashCode() => base.GetHashCode();

		public static T Instantiate<T>(T original, Transform parent = null) where T : Object
		{
			var src = original as GameObject ?? ((Component)(Object)original).gameObject;
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			StandInEngine._building++;
			GameObject root;
			try
			{
				root = Clone(src, map);
				root.name = src.name + "(Clone)";
				foreach (var p in map.ToArray())
					if (p.Key is Component)
						CopyFields(p.Key, p.Value, map);
			}
			finally
			{
				StandInEngine._building--;
			}
			root.transform.SetParent(parent);
			return (T)map[original];
		}

		static GameObject Clone(GameObject g, Dictionary<object, object> map)
		{
			var n = new GameObject(g.name, g._comps.Select(c => c.GetType()).ToArray()) { _active = g._active };
			map[g] = n;
			for (int i = 0; i < g._comps.Count; i++)
				map[g._comps[i]] = n._comps[i];
			foreach (var k in g.transform._kids)
				Clone(k.gameObject, map).transform.SetParent(n.transform);
			return n;
		}

		static void CopyFields(object s, object d, Dictionary<object, object> map)
		{
			for (var t = s.GetType(); t != null && t != typeof(Object); t = t.BaseType)
				foreach (var f in t.GetFields(Instance | Public | NonPublic | DeclaredOnly))
					if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute)))
						f.SetValue(d, Copy(f.GetValue(s), map));
		}

		static object Copy(object v, Dictionary<object, object> map)
		{
			var t = v?.GetType();
			if (v is Object o)
				return map.TryGetValue(o, out var c) ? c : o;
			if (v is Array a)
			{
				var n = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++)
					n.SetValue(Copy(a.GetValue(i), map), i);
				return n;
			}
			if (v is IList l)
			{
				var n = (IList)Activator.CreateInstance(t);
				foreach (var e in l)
					n.Add(Copy(e, map));
				return n;
			}
			if (t != null && t.Assembly != typeof(object).Assembly && t.IsDefined(typeof(SerializableAttribute), false))
			{
				var n = Activator.CreateInstance(t, true);
				CopyFields(v, n, map);
				return n;
			}
			return v;
		}

		/// <summary>
		/// Destruction here is immediate: OnDisable and OnDestroy run and the object leaves the
		/// hierarchy during the call. Unity delays destruction until after the current frame's
		/// Update loop.
		/// </summary>
		public static void Destroy(Object obj)
		{
			if (!obj)
				return;
			if (obj is GameObject g)
			{
				foreach (var k in g.transform._kids.ToArray())
					Destroy(k.gameObject);
				foreach (var c in g._comps.ToArray())
					c.Kill();
				Transform.Siblings(g.transform.parent).Remove(g.transform);
				g._dead = true;
			}
			else if (obj is Component c and not Transform)
			{
				c.Kill();
				c.gameObject._comps.Remove(c);
			}
		}

		/// <summary>
		/// Any object can be flagged here, but SceneManager.Process checks the flag only on root
		/// objects, and a kept child is destroyed along with its parent. Unity accepts only root
		/// GameObjects, or components on them, for DontDestroyOnLoad.
		/// </summary>
		public static void DontDestroyOnLoad(Object target) => (target as GameObject ?? ((Component)target).gameObject)._keep = true;
	}

	public class GameObject : Object
	{
		internal List<Component> _comps = new();
		internal bool _active = true, _keep;
		public Transform transform { get; }
		public bool activeSelf => _active;
		public bool activeInHierarchy => !_dead && _active && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);

		public GameObject(string name = null, params Type[] components)
		{
			this.name = name ?? "New Game Object";
			transform = components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform();
			transform.gameObject = this;
			_comps.Add(transform);
			StandInEngine._roots.Add(transform);
			foreach (var t in components)
				if (!typeof(Transform).IsAssignableFrom(t))
					AddComponent(t);
		}

		public void SetActive(bool value)
		{
			_active = value;
			Sync();
		}

		internal void Sync()
		{
			foreach (var c in _comps.ToArray())
				c.Sync();
			foreach (var k in transform._kids.ToArray())
				k.gameObject.Sync();
		}

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

		public Component AddComponent(Type type)
		{
			var c = (Component)Activator.CreateInstance(type, true);
			c.gameObject = this;
			_comps.Add(c);
			c.Sync();
			return c;
		}

		public T GetComponent<T>() => _comps.OfType<T>().FirstOrDefault();

		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			var r = new List<T>();
			Collect(r, includeInactive);
			return r.ToArray();
		}

		void Collect<T>(List<T> r, bool all)
		{
			if (all || activeInHierarchy)
				r.AddRange(_comps.OfType<T>());
			foreach (var k in transform._kids)
				k.gameObject.Collect(r, all);
		}
	}

	public class Component : Object
	{
		static readonly Dictionary<(Type, string), MethodInfo> _methods = new();
		internal bool _awoken, _on, _started;
		public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject.transform;
		public override string name { get => gameObject.name; set => gameObject.name = value; }
		public T GetComponent<T>() => gameObject.GetComponent<T>();
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);

		internal void Sync()
		{
			if (StandInEngine._building > 0)
				return;
			if (!_dead && !_awoken && gameObject.activeInHierarchy)
			{
				_awoken = true;
				Call("Awake");
			}
			bool on = !_dead && _awoken && gameObject.activeInHierarchy && (this is not Behaviour b || b.enabled);
			if (on != _on)
			{
				_on = on;
				Call(on ? "OnEnable" : "OnDisable");
			}
		}

		internal void Kill()
		{
			_dead = true;
			Sync();
			if (_awoken)
				Call("OnDestroy");
		}

		internal void Call(string method)
		{
			var key = (GetType(), method);
			if (!_methods.TryGetValue(key, out var m))
			{
				for (var t = GetType(); m is null && t != null; t = t.BaseType)
					m = t.GetMethod(method, Instance | Public | NonPublic | DeclaredOnly, Type.EmptyTypes);
				_methods[key] = m;
			}
			try
			{
				m?.Invoke(this, null);
			}
			catch (TargetInvocationException e)
			{
				Console.Error.WriteLine(e.InnerException);
			}
		}
	}

	public class Behaviour : Component
	{
		[SerializeField] bool _enabled = true;
		public bool enabled { get => _enabled; set { _enabled = value; Sync(); } }
	}

	public class MonoBehaviour : Behaviour
	{
	}

	public class Transform : Component
	{
		internal List<Transform> _kids = new();
		Transform _parent;
		public Transform parent { get => _parent; set => SetParent(value); }
		[field: SerializeField] public Vector3 localPosition { get; set; }
		[field: SerializeField] public Vector3 localScale { get; set; } = Vector3.one;
		[field: SerializeField] public Quaternion localRotation { get; set; } = Quaternion.identity;
		public Transform GetChild(int index) => _kids[index];
		internal static List<Transform> Siblings(Transform p) => p is null ? StandInEngine._roots : p._kids;

		/// <summary>
		/// Local position, rotation and scale stay unchanged here. Unity's SetParent keeps the
		/// world pose by default, so it changes these local values.
		/// </summary>
		public void SetParent(Transform parent)
		{
			Siblings(_parent).Remove(this);
			Siblings(_parent = parent).Add(this);
			gameObject.Sync();
		}
	}

	public class RectTransform : Transform
	{
		public enum Axis { Horizontal, Vertical }
		[field: SerializeField] public Vector2 sizeDelta { get; set; }
		/// <summary>
		/// The rect is always sizeDelta centred on the origin. In Unity that holds only for a
		/// centred pivot with all anchors at one point.
		/// </summary>
		public Rect rect => new(-sizeDelta.x / 2, -sizeDelta.y / 2, sizeDelta.x, sizeDelta.y);
		public void SetSizeWithCurrentAnchors(Axis axis, float size) => sizeDelta = axis == 0 ? sizeDelta with { x = size } : sizeDelta with { y = size };
	}

	public static class StandInEngine
	{
		internal static List<Transform> _roots = new();
		internal static int _building;

		public static void RunFrame(float deltaTime)
		{
			SceneManager.Process();
			Time.time += deltaTime;
			Time.deltaTime = deltaTime;
			var all = _roots.ToArray().SelectMany(r => r.GetComponentsInChildren<Component>()).ToArray();
			foreach (var c in all)
				if (c._on && !c._started)
				{
					c._started = true;
					c.Call("Start");
				}
			foreach (var c in all)
				if (c._on)
					c.Call("Update");
		}

		public static void Reset()
		{
			foreach (var r in _roots.ToArray())
				Object.Destroy(r.gameObject);
			SceneManager.Reset();
			Time.time = Time.deltaTime = 0;
		}
	}
}
