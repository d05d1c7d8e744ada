// The lobby starts and works in the example.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using log4net;
using log4net.Appender;
using log4net.Config;
using log4net.Repository.Hierarchy;
using org.ElvoMex.Core;
using org.ElvoMex.Core.FiniteStateMachine;
using org.ElvoMex.Core.Model;
using SolreTec;
using SolreTec.Common;
using SolreTec.Common.Device;
using SolreTec.Lobby;
using SolreTec.Lobby.LobbyFsm;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using K = SolreTec.Common.Device.ECustomInputCode;

namespace Tests
{
	/// <summary>
	/// xUnit builds a new instance for each test, so each test gets its own game server and URL
	/// from the constructor and stops it in Dispose.
	/// </summary>
	[Collection("engine")]
	public class LobbyTests : IDisposable
	{
		private const BindingFlags BF = BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;
		private readonly GameServer.GameServer _server;
		private readonly string _url;
		private static DynamicModel M => Settings.Model;
		private static DynamicModel G => Settings.GlobalModel;
		private static string Scene => SceneManager.GetActiveScene().name;
		private static StandInPlayerDevice D => StandInPlayerDevice.Get(1);

		public LobbyTests()
		{
			_server = TestHost.StartServer(out _url);
		}

		public void Dispose()
		{
			// Clears any reload state name a test left in the global model so the next test does
			// not start in a reload.
			G.Set("ReloadStateName", "");
			_server.Stop();
		}

		/// <summary>
		/// Pointing url at a port with no game server gives the no-reply startup.
		/// DeviceInputAvailable is set true and LoadingWindow false, the opposite of what startup
		/// is expected to set, so the assertions show startup changed them.
		/// </summary>
		private void Lobby(string url = null)
		{
			TestHost.NewScene("Lobby");
			Application.absoluteURL = (url ?? _url) + "?token=t";
			GlobalModelFields.Services.GameClientService = null;
			G.Set("ReloadStateName", "");
			GlobalModelFields.DeviceInputAvailable = true;
			GlobalModelFields.Windows.LoadingWindow = false;
			Program.BuildScene("Lobby");
		}

		private void Ready()
		{
			Lobby();
			Assert.True(Until(() => M.GetBool("CarouselLobbyVisible"), 0.1f));
		}

		/// <summary>
		/// Runs at most 500 frames of dt each and sleeps 20 ms of real time between them, so
		/// replies from the server thread can arrive. The final check decides the result, so a
		/// condition met only on the last frame still passes.
		/// </summary>
		private static bool Until(Func<bool> done, float dt = 0.02f)
		{
			for (var i = 0; i < 500 && !done(); i++)
			{
				StandInEngine.RunFrame(dt);
				Thread.Sleep(20);
			}
			return done();
		}

		/// <summary>
		/// Reads the engine's internal root list by reflection and takes the first root named
		/// "Lobby". First throws if no such root exists.
		/// </summary>
		private static Transform Root() => ((List<Transform>)typeof(StandInEngine).GetField("_roots", BF).GetValue(null)).First(r => r.name == "Lobby");
		private static object F(object o, string n) => o.GetType().GetField(n, BF).GetValue(o);
		/// <summary>
		/// Moves a private timestamp ms milliseconds into the past, so a timeout or throttle looks
		/// expired without real waiting.
		/// </summary>
		private static void Ago(object o, string n, double ms) => o.GetType().GetField(n, BF).SetValue(o, DateTime.UtcNow.AddMilliseconds(-ms));

		/// <summary>
		/// Subscribes to the carousel events. e[13..] drops the 13 characters of "LobbyCarousel",
		/// so "LobbyCarouselNext" is logged as "Next". Game changes are logged by their key.
		/// </summary>
		private static List<string> Rec()
		{
			var log = new List<string>();
			foreach (var e in new[] { "LobbyCarouselPrev", "LobbyCarouselNext", "LobbyCarouselClick" })
				M.EventManager.Bind(e, () => log.Add(e[13..]));
			M.EventManager.Bind<string>("OnCarouselGameChanged", log.Add);
			return log;
		}

		private static void Up(K k)
		{
			D.Press(k);
			D.Release(k);
		}

		/// <summary>
		/// Builds an FSM holding only SLobbyReady, with no lobby scene or server, so input rules
		/// can be driven directly through the device and FSM.Update.
		/// </summary>
		private static (FSM, SLobbyReady, List<string>) OwnReady()
		{
			TestHost.NewScene();
			G.Set("ReloadStateName", "");
			var s = new SLobbyReady();
			var f = new FSM();
			f.Add(s);
			f.Change("Ready");
			return (f, s, Rec());
		}

		[Fact]
		public void StartUpWaitsForReplyAndMinimumTime()
		{
			Lobby();
			Assert.Equal((false, true), (GlobalModelFields.DeviceInputAvailable, GlobalModelFields.Windows.LoadingWindow));
			var gs = GlobalModelFields.Services.GamesService;
			// The small step caps this wait at 500 × 0.004 = 2 s of engine time, below the 2.5 s
			// minimum. The games therefore arrive while the loading window must still be open.
			Assert.True(Until(() => gs.Games.Count > 0, 0.004f));
			Assert.True(GlobalModelFields.Windows.LoadingWindow);
			Assert.True(Until(() => M.GetBool("CarouselLobbyVisible"), 0.1f));
			// The carousel should appear only after at least 2.5 s of engine time, even though the
			// reply came earlier.
			Assert.True(Time.time >= 2.5f);
			Assert.Equal((true, false), (GlobalModelFields.DeviceInputAvailable, GlobalModelFields.Windows.LoadingWindow));
			Assert.Equal(new[] { "rocket", "plinko" }, gs.Games.Select(g => g.GameInfo.Key));
			Assert.True(gs.IsLobbyEnabled);
		}

		[Fact]
		public void InitWithoutReplyLoadsRocketAfterTimeout()
		{
			Lobby("http://127.0.0.1:1/");
			var start = Root().GetComponentsInChildren<LobbyStart>()[0];
			// 40 frames of 0.1 s, 4 s in all, are expected to leave the lobby scene with the
			// loading window open.
			TestHost.Frames(40, 0.1f);
			Assert.Equal(("Lobby", true), (Scene, GlobalModelFields.Windows.LoadingWindow));
			var fsm = (FSM)F(start, "_fsm");
			// Ages the connect start by 10.6 s and clears _isRequesting, so the next updates see
			// the timeout.
			Ago(fsm.Current, "_connectStartTime", 10600);
			fsm.Current.GetType().GetField("_isRequesting", BF).SetValue(fsm.Current, false);
			var log = new MemoryAppender();
			// A MemoryAppender is attached to the log4net repository of Log's assembly and
			// detached after the two updates. It counts the "Change scene" messages, and exactly
			// one is expected across both Update calls.
			BasicConfigurator.Configure(LogManager.GetRepository(typeof(Log).Assembly), log);
			fsm.Update(0.5f);
			fsm.Update(0.5f);
			((Hierarchy)LogManager.GetRepository(typeof(Log).Assembly)).Root.RemoveAppender(log);
			Assert.Single(log.GetEvents(), e => e.RenderedMessage.StartsWith("Change scene"));
			Assert.True(Until(() => Scene == "Rocket"));
			Assert.Equal("rocket", GlobalModelFields.Internal.CurrentInternalData.Key);
		}

		[Fact]
		public void ButtonsAndScrollMoveCarouselAndClickLoadsGame()
		{
			Ready();
			var s = ((FSM)F(Root().GetComponentsInChildren<LobbyStart>()[0], "_fsm")).Current;
			var log = Rec();
			foreach (var k in new[] { K.SecondButton, K.FirstButton, K.ScrollMoveUp, K.ScrollMoveDown, K.SecondButton, K.DoubleButton })
			{
				// Each press is preceded by ageing _lastInputTime by 301 ms, so no release is
				// dropped by the 300 ms rule.
				Ago(s, "_lastInputTime", 301);
				Up(k);
			}
			// A game change is logged before its Next or Prev. The six inputs move rocket → plinko
			// → rocket → plinko → rocket → plinko, and the double button clicks.
			Assert.Equal("plinko Next rocket Prev plinko Next rocket Prev plinko Next Click", string.Join(" ", log));
			TestHost.Frames(1);
			Assert.Equal(("Plinko", "plinko"), (Scene, GlobalModelFields.Internal.CurrentInternalData.Key));
			Assert.Equal((false, true), (GlobalModelFields.DeviceInputAvailable, GlobalModelFields.Windows.LoadingWindow));
		}

		[Fact]
		public void ReleasesWithin300MsAreDropped()
		{
			// DoubleButton is held without release. Only the first release, SecondButton, gives
			// Next. The FirstButton and ScrollMoveUp releases come within 300 ms and are expected
			// to be dropped.
			var (_, s, log) = OwnReady();
			D.Press(K.DoubleButton);
			Up(K.SecondButton);
			Up(K.FirstButton);
			Up(K.ScrollMoveUp);
			Assert.Equal(new[] { "Next" }, log);
			Ago(s, "_lastInputTime", 301);
			Up(K.ScrollMoveDown);
			Assert.Equal(new[] { "Next", "Prev" }, log);
		}

		[Fact]
		public void LongPressRepeatsEvery400MsUntilReleaseOrDouble()
		{
			// Holding SecondButton gives nothing on the first update. Each time
			// _lastLongClickInputTime is aged 401 ms, one update gives a Next and the following
			// update gives none, so the log has two entries. Releasing adds nothing.
			var (f, s, log) = OwnReady();
			D.Press(K.SecondButton);
			f.Update(0.11f);
			Assert.Empty(log);
			Ago(s, "_lastLongClickInputTime", 401);
			f.Update(0.11f);
			f.Update(0.11f);
			Ago(s, "_lastLongClickInputTime", 401);
			f.Update(0.11f);
			D.Release(K.SecondButton);
			Assert.Equal(new[] { "Next", "Next" }, log);
			// With FirstButton held and its repeat due, pressing DoubleButton is expected to stop
			// the repeat, so the count stays 2.
			D.Press(K.FirstButton);
			Ago(s, "_lastLongClickInputTime", 401);
			D.Press(K.DoubleButton);
			f.Update(0.11f);
			Assert.Equal(2, log.Count);
		}

		[Fact]
		public void ReloadStateChangesSceneByName()
		{
			// "reload Update" on the server should send the lobby to the scene "Update" with the
			// loading window open. A plain "reload" clears the name so Ready can reach the
			// carousel.
			_server.Command("reload Update");
			Lobby();
			Assert.True(Until(() => Scene == "Update", 0.1f));
			Assert.True(GlobalModelFields.Windows.LoadingWindow);
			_server.Command("reload");
			Ready();
			// "GameBlocked" should reach the global model but leave the model instance unchanged
			// through 12 frames of 0.1 s. "LangUpdateReload" should replace the model while the
			// scene stays "Lobby".
			_server.Command("reload GameBlocked");
			Assert.True(Until(() => G.Get("ReloadStateName", "") == "GameBlocked", 0.1f));
			var m = M;
			TestHost.Frames(12, 0.1f);
			Assert.Same(m, M);
			_server.Command("reload LangUpdateReload");
			Assert.True(Until(() => M != m, 0.1f));
			Assert.Equal("Lobby", Scene);
		}

		[Fact]
		public void BalancePollSendsCurrentGame()
		{
			Ready();
			Assert.False(GlobalModelFields.Windows.DisconnectWindow);
			// Setting an unknown current game "x" is expected to end in the disconnect window.
			GlobalModelFields.Internal.CurrentInternalData = new GameInternalData { Key = "x", Module = "x" };
			Assert.True(Until(() => GlobalModelFields.Windows.DisconnectWindow, 0.1f));
		}

		[Fact]
		public void IdleOpensRocketAfterOpenTime()
		{
			Lobby();
			Assert.True(Until(() => GlobalModelFields.Services.GamesService.IsLobbyEnabled));
			// After 1.1 s the lobby should have recorded a LastPlayerInput and not yet left.
			TestHost.Frames(11, 0.1f);
			Assert.Equal(("Lobby", true), (Scene, M.ContainsKey("LastPlayerInput")));
			// Input 59 s ago should keep the lobby, while input 61 s ago should open rocket with
			// the loading window. The idle limit therefore lies between the two.
			M.Set("LastPlayerInput", DateTime.UtcNow.AddSeconds(-59));
			TestHost.Frames(11, 0.1f);
			Assert.Equal("Lobby", Scene);
			M.Set("LastPlayerInput", DateTime.UtcNow.AddSeconds(-61));
			TestHost.Frames(12, 0.1f);
			Assert.Equal(("Rocket", "rocket", true), (Scene, GlobalModelFields.Internal.CurrentInternalData.Key, GlobalModelFields.Windows.LoadingWindow));
		}

		[Fact]
		public void SlotShowsBalanceLabelAndRunsInit()
		{
			Lobby();
			// An empty device list, one frame, and then connecting device 1 should show "Balance
			// #1" in a text under the Lobby root and mark player 1 as connected.
			G.Set("PlayersDevices", new List<APlayerDevice>());
			TestHost.Frames(1);
			D.SetConnected(true);
			Assert.Contains("Balance #1", Root().GetComponentsInChildren<TMP_Text>().Select(t => t.text));
			Assert.False(M.GetBool("P1PlayerDisconnected", true));
		}
	}
}
