// Stand-in for the game server: protobuf over HTTP and event websockets on 127.0.0.1.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.WebSockets;
using System.Threading;
using System.Threading.Tasks;
using Google.Protobuf;
using SolreTec.Internal.Proto.GalleNo;
using ZalmeNo.Internal.Proto.Stellar;

namespace GameServer
{
	public class GameServer
	{
		private static readonly uint[] _multipliers = { 13, 3, 1, 1, 0, 1, 1, 3, 13 };
		private readonly HttpListener _listener = new();
		private readonly PGameInfo[] _games =
		{
			new() { Slug = "rocket", Type = "Rocket", Module = "rocket" },
			new() { Slug = "plinko", Type = "Plinko", Module = "plinko" },
		};
		private readonly HashSet<string> _disabled = new();
		private readonly List<(string Kind, WebSocket Socket)> _sockets = new();
		private string _reloadState = "";

		public GameServer(int port) => _listener.Prefixes.Add($"http://127.0.0.1:{port}/");

		// Open sockets of a kind and token, e.g. "events/tok".
		public int SocketCount(string kind)
		{
			lock (_sockets)
				return _sockets.Count(s => s.Kind == kind);
		}

		public void Start()
		{
			_listener.Start();
			Task.Run(Listen);
		}

		public void Stop()
		{
			// The listener may throw while closing a connection that is closing already.
			try
			{
				_listener.Close();
			}
			catch (ObjectDisposedException)
			{
			}
			lock (_sockets)
				_sockets.ForEach(s => s.Socket.Abort());
		}

		public void Command(string line)
		{
			var w = (line ?? "").Split(' ', StringSplitOptions.RemoveEmptyEntries);
			var arg = w.ElementAtOrDefault(1);
			switch (w.FirstOrDefault())
			{
				case "enable" or "disable" when _games.Any(g => g.Slug == arg):
					lock (_disabled)
						_ = w[0] == "enable" ? _disabled.Remove(arg) : _disabled.Add(arg);
					Push(new PWebModuleEvent { LobbyState = LobbyState() });
					Console.WriteLine($"{arg} {w[0]}d");
					break;
				case "reload":
					_reloadState = arg ?? "";
					if (arg != null)
						Push(new PWebModuleEvent());
					Console.WriteLine($"reload state '{_reloadState}'");
					break;
				case "jackpot" when w.Length == 3 && int.TryParse(w[1], out var place) && long.TryParse(w[2], out var amount):
					Push(new PWebModuleEvent { Events = { new PGameEvent { Type = 1, Place = place, Amount = amount } } });
					Console.WriteLine($"jackpot {amount} pushed for place {place}");
					break;
				default:
					Console.WriteLine($"not done: '{line}' (enable|disable SLUG, reload [NAME], jackpot PLACE AMOUNT, quit)");
					break;
			}
		}

		public PWebModuleResponse Answer(string billing, string module, byte[] body)
		{
			PWebModuleRequest req;
			try
			{
				req = PWebModuleRequest.Parser.ParseFrom(body);
			}
			catch (InvalidProtocolBufferException e)
			{
				return Fail(new PWebModuleResponse(), "unparsable request: " + e.Message);
			}
			var res = new PWebModuleResponse { Trx = req.Trx, Code = PPilotStatus.Ok, ReloadState = _reloadState };
			if (module == "lobby")
				res.LobbyState = LobbyState();
			else if (module != "plinko")
				return Fail(res, $"unknown module '{module}'");
			else if (req.Method == "init")
				res.PlinkoModuleState = new PModulePlinkoState { BucketMultipliers = { _multipliers } };
			else if (req.Method != "drop")
				return Fail(res, $"unknown method '{req.Method}'");
			else if (req.Bet == 0)
				return Fail(res, "no bet placed on this place");
			else
				res.PlinkoModuleState = Drop(req);
			if (module != "plinko")
				return res;
			// A disabled game has no generator: the empty URL closes the client's socket.
			lock (_disabled)
				res.GeneratorInfo = new PGeneratorInfo { GeneratorWsUrl = _disabled.Contains(req.Game) ? "" : $"/v1/generator/{billing}/{req.Token}" };
			return res;
		}

		private static PModulePlinkoState Drop(PWebModuleRequest req)
		{
			var drop = new PModulePlinkoDrop();
			for (var i = 0; i < 8; i++)
				drop.Events.Add((uint)Random.Shared.Next(1, 3));
			drop.BucketIndex = drop.Events.Count(e => e == 1);
			drop.Win = drop.TotalWin = drop.TotalPay = req.Bet * _multipliers[drop.BucketIndex];
			return new PModulePlinkoState { Places = { new PModulePlinkoPlace { Place = req.Place, Bet = req.Bet, Drops = { drop } } } };
		}

		private static PWebModuleResponse Fail(PWebModuleResponse res, string error)
		{
			res.Code = PPilotStatus.BadRequest;
			res.Error = error;
			return res;
		}

		private PLobbyState LobbyState()
		{
			lock (_disabled)
				return new PLobbyState { LobbyEnabled = true, Games = { _games.Where(g => !_disabled.Contains(g.Slug)) } };
		}

		// Every event carries the current reload state, as every reply does.
		private void Push(PWebModuleEvent message)
		{
			message.ReloadState = _reloadState;
			var data = message.ToByteArray();
			lock (_sockets)
				foreach (var s in _sockets.Where(s => s.Kind.StartsWith("events/")))
					try
					{
						s.Socket.SendAsync(data, WebSocketMessageType.Binary, true, CancellationToken.None).Wait(1000);
					}
					catch (Exception)
					{
					}
		}

		private async Task Listen()
		{
			while (_listener.IsListening)
			{
				try
				{
					var context = await _listener.GetContextAsync();
					_ = Task.Run(() => Serve(context));
				}
				catch (Exception)
				{
				}
			}
		}

		private async Task Serve(HttpListenerContext context)
		{
			var path = context.Request.Url.AbsolutePath.Trim('/').Split('/');
			try
			{
				if (context.Request.IsWebSocketRequest && path.Length == 4 && path[0] == "v1" && path[1] is "events" or "generator")
				{
					await Connect(context, $"{path[1]}/{path[3]}");
					return;
				}
				if (context.Request.HttpMethod != "POST" || path.Length < 3)
				{
					context.Response.StatusCode = 404;
					context.Response.Close();
					return;
				}
				var body = new MemoryStream();
				await context.Request.InputStream.CopyToAsync(body);
				var res = Answer(path[^2], path[^1], body.ToArray());
				Console.WriteLine($"{path[^1]} {res.Code} {res.Error}");
				context.Response.KeepAlive = false;
				context.Response.ContentType = "application/octet-stream";
				await context.Response.OutputStream.WriteAsync(res.ToByteArray());
				context.Response.Close();
			}
			catch (Exception e)
			{
				Console.WriteLine("serve failed: " + e.Message);
			}
		}

		private async Task Connect(HttpListenerContext context, string kind)
		{
			var socket = (await context.AcceptWebSocketAsync(null)).WebSocket;
			lock (_sockets)
				_sockets.Add((kind, socket));
			try
			{
				var buffer = new byte[4096];
				while ((await socket.ReceiveAsync(buffer, CancellationToken.None)).MessageType != WebSocketMessageType.Close)
				{
				}
				lock (_sockets)
					_sockets.Remove((kind, socket));
				await socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None);
			}
			catch (WebSocketException)
			{
			}
			finally
			{
				lock (_sockets)
					_sockets.Remove((kind, socket));
				socket.Dispose();
			}
		}
	}
}
