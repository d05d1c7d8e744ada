// Web parameters, HTTP requests with the generator socket, and the event socket against the game server stand-in.
using System;
using System.Collections.Generic;
using System.Threading;
using SolreTec.Internal.Proto.GalleNo;
using SolreTec.WebInternal;
using UnityEngine;
using Xunit;
using Fields = org.ElvoMex.Tools.GlobalModelFields.Internal;

namespace Tests
{
	[Collection("engine")]
	public class WebTransportTests : IDisposable
	{
		private static readonly string[] _vars = { "BILLING_NAME", "WS_PREFIX", "API_PATH", "CURRENCY" };
		private readonly GameServer.GameServer _server;
		private readonly string _url;

		public WebTransportTests()
		{
			TestHost.NewScene();
			_server = TestHost.StartServer(out _url);
			Array.ForEach(_vars, v => Environment.SetEnvironmentVariable(v, null));
		}

		public void Dispose()
		{
			Array.ForEach(_vars, v => Environment.SetEnvironmentVariable(v, null));
			_server.Stop();
		}

		/// <summary>
		/// The URL is set and parsed before the module is built so the module sees this query;
		/// token tok names the generator/tok and events/tok sockets.
		/// </summary>
		private WebGameClientModule Module(string query, Action<PWebModuleEvent> onEvent = null)
		{
			Application.absoluteURL = _url + query;
			GalleNoTools.LoadInfo();
			return new WebGameClientModule("tok", onEvent);
		}

		/// <summary>
		/// Blocks on the first reply and throws TimeoutException after 10 s.
		/// </summary>
		private static T Get<T>(IObservable<T> reply) => reply.Timeout(TimeSpan.FromSeconds(10)).Wait();

		private static bool Eventually(Func<bool> done)
		{
			// At most 500 passes of one 0.02 s frame and a 20 ms sleep.
			for (var i = 0; i < 500 && !done(); i++)
			{
				StandInEngine.RunFrame(0.02f);
				Thread.Sleep(20);
			}
			return done();
		}

		[Fact]
		public void ParamsTakeQueryThenEnvironmentThenDefault()
		{
			Environment.SetEnvironmentVariable("API_PATH", "env/api");
			Environment.SetEnvironmentVariable("BILLING_NAME", "envbill");
			// The query value wins and is URL-decoded; an empty billing_name falls back to the
			// environment, but an empty currency with no environment value stays empty.
			Application.absoluteURL = "http://h/?api_path=q%2Fapi&billing_name=&currency=";
			GalleNoTools.LoadInfo();
			Assert.Equal("q/api", Fields.ApiPath);
			Assert.Equal("envbill", Fields.BillingName);
			Assert.Equal("", Fields.Currency);
			Assert.Equal("dflt", GalleNoTools.GetParam("NO_SUCH_VAR", "no_such", "dflt"));
		}

		[Fact]
		public void RequestFillsFieldsAndKeepsCallersTrx()
		{
			var module = Module("?currency=EUR");
			var req = new PWebModuleRequest { Method = "init" };
			var res = Get(module.Request(req, "plinko", "plinko"));
			// Token, currency and game are written into the caller's request object; Trx is a new
			// GUID that the reply echoes.
			Assert.Equal(("tok", "EUR", "plinko"), (req.Token, req.Currency, req.Game));
			Assert.True(Guid.TryParse(req.Trx, out _));
			Assert.Equal(req.Trx, res.Trx);
			// With no billing name given, the path uses demobill.
			Assert.Equal("/v1/generator/demobill/tok", res.GeneratorInfo.GeneratorWsUrl);
			Assert.Equal(9, res.PlinkoModuleState.BucketMultipliers.Count);
			// A caller's own Trx and Token are kept, and Session is filled with the first
			// request's session.
			var own = new PWebModuleRequest { Trx = "my-trx", Token = "mine" };
			Assert.Equal("my-trx", Get(module.Request(own, "lobby", "lobby")).Trx);
			Assert.Equal(("mine", req.Session), (own.Token, own.Session));
			module.Dispose();
		}

		[Fact]
		public void GeneratorSocketFollowsReplyUrl()
		{
			var module = Module("");
			var init = new Func<PWebModuleResponse>(() => Get(module.Request(new PWebModuleRequest { Method = "init" }, "plinko", "plinko")));
			init();
			// The init reply opens the generator socket, and the module opens the events socket.
			Assert.True(Eventually(() => _server.SocketCount("generator/tok") == 1 && _server.SocketCount("events/tok") == 1));
			module.ResetConnect();
			Assert.True(Eventually(() => _server.SocketCount("generator/tok") == 0));
			init();
			Assert.True(Eventually(() => _server.SocketCount("generator/tok") == 1));
			// After the game is disabled, the reply's generator URL is empty and only the
			// generator socket closes.
			_server.Command("disable plinko");
			Assert.Equal("", init().GeneratorInfo.GeneratorWsUrl);
			Assert.True(Eventually(() => _server.SocketCount("generator/tok") == 0));
			Assert.Equal(1, _server.SocketCount("events/tok"));
			module.Dispose();
			Assert.True(Eventually(() => _server.SocketCount("events/tok") == 0));
		}

		[Fact]
		public void DashPrefixLeavesHttpOnly()
		{
			// A ws_prefix of "-" opens no sockets although the reply still has a generator URL;
			// the sleep gives any connect attempt time to show.
			var module = Module("?ws_prefix=-");
			var res = Get(module.Request(new PWebModuleRequest { Method = "init" }, "plinko", "plinko"));
			Assert.NotEmpty(res.GeneratorInfo.GeneratorWsUrl);
			Thread.Sleep(300);
			Assert.Equal(0, _server.SocketCount("events/tok") + _server.SocketCount("generator/tok"));
			module.Dispose();
		}

		[Fact]
		public void ServerEventReachesCallback()
		{
			var got = new List<PWebModuleEvent>();
			var module = Module("", got.Add);
			Assert.True(Eventually(() => _server.SocketCount("events/tok") == 1));
			_server.Command("jackpot 1 500");
			Assert.True(Eventually(() =>
			{
				// Events reach the callback only through Update, so each poll calls it.
				module.Update(Time.deltaTime);
				return got.Count > 0;
			}));
			Assert.Equal((1u, 1, 500L), (got[0].Events[0].Type, got[0].Events[0].Place, got[0].Events[0].Amount));
			module.Dispose();
		}
	}
}
