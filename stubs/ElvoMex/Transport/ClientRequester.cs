// Stand-in for the framework's websocket request/reply client.
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Google.Protobuf;
using log4net;
using org.ElvoMex.Internal.Http;
using org.ElvoMex.Internal.Packets.Tools;
using org.ElvoMex.Internal.Transports;
using UnityEngine;

namespace org.ElvoMex.Internal
{
	public abstract class ClientRequester<TReq, TResp> : IDisposable
	{
		private readonly IPacker<TReq> _packer;
		private readonly IUnPacker<TResp> _unPacker;
		private readonly WebsocketTransport _transport;
		private readonly Dictionary<ByteString, AsyncSubject<TResp>> _pending = new();
		private ILog _logger;
		private float _sincePingMs;

		protected ClientRequester(IPacker<TReq> packer, IUnPacker<TResp> unPacker, WebsocketTransport transport)
		{
			_packer = packer;
			_unPacker = unPacker;
			_transport = transport;
		}

		public TcpConfig Config { get; private set; }

		protected Action<TResp> OnReceive { get; set; }

		protected virtual TReq PingRequest => default;

		protected abstract ByteString GetTrx(TReq request);

		protected abstract ByteString GetTrx(TResp response);

		protected abstract void SetExpiredStatus(TResp response);

		public void Init(TcpConfig config, ILog logger)
		{
			Config = config;
			_logger = logger;
			var url = config.WebSocketPath;
			if (!Regex.IsMatch(url, "^wss?://"))
			{
				var baseUrl = string.IsNullOrEmpty(config.WebSocketDebugUrl) ? Application.absoluteURL : config.WebSocketDebugUrl;
				url = Regex.Replace(WebHelper.CombineHttpUrl(url, baseUrl), "^http", "ws");
			}
			_transport.Connect(url);
		}

		public bool IsConnected() => _transport.IsConnected;

		protected IObservable<TResp> ObservableSend(TReq request)
		{
			var reply = new AsyncSubject<TResp>();
			var trx = GetTrx(request);
			if (trx != null)
				lock (_pending)
					_pending[trx] = reply;
			_transport.Send(_packer.Pack(request));
			return reply;
		}

		public void Update(float deltaTime)
		{
			while (_transport.TryReceive(out var data))
			{
				try
				{
					Dispatch(_unPacker.UnPack(data));
				}
				catch (Exception e)
				{
					_logger?.Error("WS message: " + e);
				}
			}
			if (Config == null || !IsConnected() || (_sincePingMs += deltaTime * 1000f) < Config.PingTimeLoopMs)
				return;
			_sincePingMs = 0;
			var ping = PingRequest;
			if (ping != null)
				_transport.Send(_packer.Pack(ping));
		}

		private void Dispatch(TResp message)
		{
			var trx = GetTrx(message);
			AsyncSubject<TResp> reply = null;
			lock (_pending)
				if (trx != null)
					_pending.Remove(trx, out reply);
			if (reply == null)
			{
				OnReceive?.Invoke(message);
				return;
			}
			reply.OnNext(message);
			reply.OnCompleted();
		}

		public void Dispose()
		{
			_transport.Dispose();
			lock (_pending)
				_pending.Clear();
		}
	}
}
