// Shared by the tests: one collection for everything that touches the engine's static state, and
// a fresh scene with frames to run.
using org.ElvoMex.Core;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
	[CollectionDefinition("engine", DisableParallelization = true)]
	public class EngineCollection
	{
	}

	public static class TestHost
	{
		// Drops every object and starts a new scene, which also gives a new scene model.
		public static void NewScene(string name = "Test")
		{
			_ = Settings.Model;
			StandInEngine.Reset();
			SceneManager.LoadScene(name);
			StandInEngine.RunFrame(0f);
		}

		public static void Frames(int count, float deltaTime = 0.02f)
		{
			for (var i = 0; i < count; i++)
				StandInEngine.RunFrame(deltaTime);
		}
	}
}
