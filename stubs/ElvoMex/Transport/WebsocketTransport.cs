// Stand-in for the framework's websocket transport and URL helper.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net.WebSockets;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;
using log4net;

namespace org.ElvoMex.Internal.Transports
{
	public class WebsocketTransport : IDisposable
	{
		private static readonly ILog _log = LogManager.GetLogger("WS");
		private readonly ConcurrentQueue<byte[]> _received = new();
		private ClientWebSocket _socket;
		private CancellationTokenSource _cts;
		private Channel<byte[]> _outbox;

		public bool IsConnected => _socket?.State == WebSocketState.Open;

		public void Connect(string url)
		{
			Dispose();
			var socket = _socket = new ClientWebSocket();
			var cts = _cts = new CancellationTokenSource();
			var outbox = _outbox = Channel.CreateUnbounded<byte[]>();
			Task.Run(() => Run(socket, url, outbox.Reader, cts.Token));
		}

		public void Send(byte[] data) => _outbox?.Writer.TryWrite(data);

		public bool TryReceive(out byte[] data) => _received.TryDequeue(out data);

		private async Task Run(ClientWebSocket socket, string url, ChannelReader<byte[]> outbox, CancellationToken ct)
		{
			try
			{
				await socket.ConnectAsync(new Uri(url), ct);
				_log.Info("Connected " + url);
				_ = Task.Run(async () =>
				{
					await foreach (var data in outbox.ReadAllAsync(ct))
						await socket.SendAsync(data, WebSocketMessageType.Binary, true, ct);
				});
				var buffer = new byte[16384];
				var message = new MemoryStream();
				while (true)
				{
					var r = await socket.ReceiveAsync(buffer, ct);
					if (r.MessageType == WebSocketMessageType.Close)
						break;
					message.Write(buffer, 0, r.Count);
					if (!r.EndOfMessage)
						continue;
					if (r.MessageType == WebSocketMessageType.Binary)
						_received.Enqueue(message.ToArray());
					message.SetLength(0);
				}
			}
			catch (Exception e)
			{
				if (!ct.IsCancellationRequested)
					_log.Warn($"{url}: {e.Message}");
			}
		}

		public void Dispose()
		{
			_outbox?.Writer.TryComplete();
			_cts?.Cancel();
			_socket?.Dispose();
		}
	}

	public static class WebHelper
	{
		public static string CombineHttpUrl(string path, string baseUrl)
		{
			if (string.IsNullOrEmpty(baseUrl))
				return path;
			return new Uri(baseUrl).GetLeftPart(UriPartial.Authority) + "/" + path.TrimStart('/');
		}
	}
}
