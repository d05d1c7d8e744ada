// Shared by the tests: one collection for everything that touches the engine's static state, and
// a fresh scene with frames to run.
using System.Net;
using System.Net.Sockets;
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

		// Starts the game server stand-in on a free loopback port; url is its base address.
		public static GameServer.GameServer StartServer(out string url)
		{
			var probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			var port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			url = $"http://127.0.0.1:{port}/";
			var server = new GameServer.GameServer(port);
			server.Start();
			return server;
		}

		public static void Frames(int count, float deltaTime = 0.02f)
		{
			for (var i = 0; i < count; i++)
				StandInEngine.RunFrame(deltaTime);
		}
	}
}
