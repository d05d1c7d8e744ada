// Plinko plays in the example.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using org.ElvoMex.Core;
using org.ElvoMex.Core.Model;
using SolreTec;
using SolreTec.Common;
using SolreTec.Common.Device;
using SolreTec.Common.GameComponents;
using SolreTec.Common.Internal.Middleware;
using SolreTec.Internal.Proto.GalleNo;
using SolreTec.ObjectPool;
using SolreTec.Plinko.Data;
using SolreTec.Plinko.Internal;
using SolreTec.Plinko.Views.Balls;
using SolreTec.Plinko.Views.GridObjects.Cups;
using SolreTec.WebInternal;
using UnityEngine;
using Xunit;
using ZalmeNo.Internal.Proto.Stellar;
using static SolreTec.Common.Internal.Middleware.MwResponseGameStatus;

namespace Tests
{
	[Collection("engine")]
	public class PlinkoTests : IDisposable
	{
		/// <summary>
		/// xUnit makes a new instance per fact, so each fact gets its own converter.
		/// </summary>
		private readonly MiddlewareWebConverterPlinko _conv = new();
		/// <summary>
		/// Only Scene sets this, so it stays null in facts that never call Scene; that is why
		/// Dispose stops it with a null-conditional call.
		/// </summary>
		private GameServer.GameServer _server;

		public void Dispose()
		{
			(GlobalModelFields.Services.GameClientService?.WebClient as WebGameClientModule)?.Dispose();
			GlobalModelFields.Services.GameClientService = null;
			_server?.Stop();
		}

		private static bool Until(Func<bool> done)
		{
			// At most 300 passes, each running one 0.1 s frame and sleeping 20 ms.
			for (var i = 0; i < 300 && !done(); i++)
			{
				TestHost.Frames(1, 0.1f);
				Thread.Sleep(20);
			}
			// Checked once more so a condition that becomes true on the last pass still counts.
			return done();
		}

		private DynamicModel Scene()
		{
			// The server must run first because the page URL carries its port; token t names the
			// events/t socket awaited below.
			_server = TestHost.StartServer(out var url);
			Application.absoluteURL = url + "?token=t";
			TestHost.NewScene("Plinko");
			SolreTec.Lobby.LobbyStart.LoadServices();
			GlobalModelFields.Internal.CurrentInternalData = new GameInternalData { Key = "plinko", Module = "plinko", GameType = EGameType.Plinko };
			// Cleared before the build so the wait below passes only once scene start sets it true
			// again.
			GlobalModelFields.DeviceInputAvailable = false;
			Program.BuildScene("Plinko");
			Assert.True(Until(() => GlobalModelFields.DeviceInputAvailable && _server.SocketCount("events/t") > 0));
			return Settings.Model;
		}

		/// <summary>
		/// Wraps a plinko state in a web response and keeps only the converted plinko part.
		/// </summary>
		private MwPlinkoResponse Reply(PModulePlinkoState s) => _conv.ToResponse(new PWebModuleResponse { PlinkoModuleState = s }).ResponsePlinko;

		[Fact]
		public void ConverterMapsRequestsAndReplies()
		{
			// A plinko request without Bet maps to init; one with Bet maps to drop, carrying place
			// and bet as unsigned values.
			Assert.Equal("init", _conv.ToRequest(new MwRequest { RequestPlinko = new() }).Method);
			var drop = _conv.ToRequest(new MwRequest { RequestPlinko = new() { Bet = new() { Place = 3, Bet = 50 } } });
			Assert.Equal(("drop", 3u, 50ul), (drop.Method, drop.Place, drop.Bet));
			// BucketIndex becomes CupIndex, Win becomes Kf, TotalWin becomes TotalKf and TotalPay
			// becomes TotalWin; bucket multipliers become CupMults.
			var b = Reply(new PModulePlinkoState { BucketMultipliers = { 5, 2 }, Places = { new PModulePlinkoPlace { Place = 3, Bet = 50, Drops = { new PModulePlinkoDrop { Events = { 1, 2 }, BucketIndex = 1, Win = 100, TotalWin = 110, TotalPay = 120 } } } } });
			Assert.Equal((3, 50L, 1, 100L, 110L, 120L), (b.Bet.Place, b.Bet.Bet, b.Bet.CupIndex, b.Bet.Kf, b.Bet.TotalKf, b.Bet.TotalWin));
			Assert.Equal(new uint[] { 1, 2 }, b.Bet.Events);
			Assert.Equal(new[] { 5, 2 }, b.GameSettings.CupMults);
			// Event type 1 maps to Jackpot, and the event reply still carries a non-null plinko
			// part.
			var ev = _conv.EventToResponse(new PWebModuleEvent { Events = { new PGameEvent { Type = 1, Place = 2, Amount = 7 } } });
			var e = ev.GameEvents[0];
			Assert.Equal((PModule.PGamesPlinko, EGameEventType.Jackpot, 2, 7L, true), (ev.GameModule, e.Type, e.Place, e.Amount, ev.ResponsePlinko != null));
		}

		[Fact]
		public void StatusAndMissingStateRules()
		{
			// Rows are code, error text, expected status: 200 is Ok whatever the text, 0, 503 and
			// 404 give Error, while 400 or 409 pick a status from the text, with "wrong phase for
			// action" matched even after a prefix.
			foreach (var (c, t, w) in new[] {
				(200, "no bet placed on this place", Ok), (0, "bet already placed on this place", Error), (503, "wrong phase for action", Error),
				(400, "x: wrong phase for action", ErrorWrongState), (409, "wrong action for current place state", ErrorWrongState),
				(400, "bet already placed on this place", ErrorMoreOneBet), (400, "no bet placed on this place", ErrorWrongBetState), (404, "x", Error) })
				Assert.Equal(w, _conv.ToResponse(new PWebModuleResponse { Code = (PPilotStatus)c, Error = t }).Status);
			// A state with no places, or a place with no drops, yields neither bet nor settings.
			foreach (var s in new[] { new PModulePlinkoState(), new PModulePlinkoState { Places = { new PModulePlinkoPlace { Place = 1, Bet = 5 } } } })
				Assert.Equal((null, null), (Reply(s).Bet, Reply(s).GameSettings));
		}

		[Fact]
		public void StateHandlerKeepsNewerStateAndResubscribes()
		{
			var m = new DynamicModel();
			var h = new PlinkoResponseHandlerModule(m, 1);
			// The private field is read by reflection so Send can backdate it two seconds and make
			// that response arrive after the subscribe check is due.
			var timer = h.GetType().GetField("_subscribeCheckTimer", BindingFlags.NonPublic | BindingFlags.Instance);
			void Send(long t, PEventGameState s, bool late = false)
			{
				if (late)
					timer.SetValue(h, DateTime.Now.AddSeconds(-2));
				h.ResponseHandle(new MwResponse { ResponsePlinko = new() { GameState = new() { CurrentTime = t, Status = s, TickInterval = 0.5f, StateName = "s" + t } } });
			}
			Send(10, PEventGameState.Bet);
			// Time 5 is older than 10 and is ignored, so the model keeps state s10; RTP is
			// asserted to carry the state name.
			Send(5, PEventGameState.Bet);
			Assert.Equal((0.5f, "s10", "s10"), (m.Get<float>("TickTime"), m.Get<string>("RTP"), m.Get<MwGameState>("State").StateName));
			// A backdated Win followed by a timely Play leaves the flag false, while a backdated
			// Play sets it.
			Send(20, PEventGameState.Win, true);
			Send(30, PEventGameState.Play);
			Assert.False(m.GetBool("NeedGameSubscribe"));
			Send(40, PEventGameState.Play, true);
			Assert.True(m.GetBool("NeedGameSubscribe"));
		}

		[Fact]
		public void JackpotsToLastBetsNewestFirst20()
		{
			var m = Scene();
			// Jackpots on place 2 with amounts 1 to 22; the list keeps the newest first and holds
			// 20, so amounts 22 down to 3.
			for (var i = 1; i <= 22; i++)
				_server.Command($"jackpot 2 {i}");
			var l = m.Get<List<LastBetStatisticalData>>("P2LastBets");
			Assert.True(Until(() => l.Count > 0 && l[0].Profit == 22));
			Assert.Equal(Enumerable.Range(3, 20).Reverse().Select(x => (x * 1L, ELastBetDataType.JP)), l.Select(x => (x.Profit, x.Type)));
		}

		[Fact]
		public void PressDropsBallIntoServerCup()
		{
			var m = Scene();
			MwPlinkoBet bet = null;
			PlinkoBall ball = null;
			m.EventManager.Bind<MwPlinkoBet>("DropNewBall", b => bet = b);
			m.EventManager.Bind<List<PlinkoBall>>("OnPlinkoBallsChanged", l => ball ??= l.FirstOrDefault());
			// Device 2 is the player at place 2, which the bet is later asserted to use.
			StandInPlayerDevice.Get(2).Press(ECustomInputCode.FirstButton);
			Assert.True(Until(() => ball != null));
			// Leaving for the lobby is blocked while a ball is in flight and released once no
			// balls remain.
			Assert.True(m.GetBool("BackToLobbyBlock"));
			Assert.True(Until(() => m.Get<List<PlinkoBall>>("PlinkoBalls").Count == 0));
			Assert.False(m.GetBool("BackToLobbyBlock"));
			var cups = ball.transform.parent.GetComponentsInChildren<GridCup>(true);
			// The ball ends at the position of the cup the server chose and is then deactivated.
			Assert.Equal((cups[bet.CupIndex].Position, 2, false), (ball.transform.localPosition, bet.Place, ball.gameObject.activeSelf));
			Assert.Equal(new[] { 13, 3, 1, 1, 0, 1, 1, 3, 13 }, cups.Where(c => c.gameObject.activeSelf).Select(c => c.Multiplier));
		}

		[Fact]
		public void DisabledGameBecomesUnavailable()
		{
			var m = Scene();
			// Waiting for both games first makes the later flag change come from the disable
			// command.
			Assert.True(Until(() => GlobalModelFields.Services.GamesService.Games.Count == 2));
			Assert.False(m.GetBool("GameUnavailable"));
			_server.Command("disable plinko");
			Assert.True(Until(() => m.GetBool("GameUnavailable")));
		}

		[Fact]
		public void PoolsReuseAndKeepPerKeyPools()
		{
			TestHost.NewScene();
			var root = new GameObject("r").transform;
			var proto = Program.Add<GridCup>(root);
			var pool = new GameObjectPool<GridCup>(proto, root);
			var a = pool.Rent();
			pool.Return(a);
			Assert.False(a.gameObject.activeSelf);
			Assert.Same(a, pool.Rent());
			var list = new PoolObjectList<int, GridCup>(root, _ => proto);
			var x = list.Rent(1);
			list.Return(1, x);
			Assert.NotSame(x, list.Rent(2));
			Assert.Same(x, list.Rent(1, proto.transform));
			Assert.Same(proto.transform, x.transform.parent);
			list.Return(1, x);
			Assert.Same(x, list.Rent(1));
			Assert.Same(root, x.transform.parent);
		}
	}
}
