// Stand-in for the Unity engine: SceneManagement.
using System;

namespace UnityEngine.SceneManagement
{
	public record struct Scene(string name);

	public enum LoadSceneMode { Single, Additive }

	public static class SceneManager
	{
		static string _active = "", _pending;
		public static event Action<Scene, LoadSceneMode> sceneLoaded;
		public static event Action<Scene> sceneUnloaded;
		public static Scene GetActiveScene() => new(_active);
		/// <summary>
		/// Only the name is stored; unlike Unity, no scene content is ever loaded.
		/// </summary>
		public static void LoadScene(string name) => _pending = name;

		internal static void Process()
		{
			if (_pending is null)
				return;
			foreach (var r in StandInEngine._roots.ToArray())
				if (!r.gameObject._keep)
					Object.Destroy(r.gameObject);
			var old = GetActiveScene();
			(_active, _pending) = (_pending, null);
			sceneUnloaded?.Invoke(old);
			sceneLoaded?.Invoke(GetActiveScene(), LoadSceneMode.Single);
		}

		internal static void Reset() => (_active, _pending) = ("", null);
	}
}
