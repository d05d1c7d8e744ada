// Stand-in for the framework's HTTP protobuf client and transport configs.
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using Google.Protobuf;
using log4net;
using org.ElvoMex.Internal.Packets.Tools;
using UnityEngine.SceneManagement;

namespace org.ElvoMex.Internal.Http
{
	public class HttpConfig
	{
		public string Url;
		public bool Debug;
	}

	public class TcpConfig
	{
		public string WebSocketPath, WebSocketDebugUrl;
		public int PingTimeLoopMs, InsertLenghtToPacket, SendTimeoutMs;
		public bool DebugMode;
	}

	public class HttpProtoClient<TReq, TResp> : IDisposable where TReq : IMessage where TResp : IMessage<TResp>, new()
	{
		private static readonly HttpClient _http = new HttpClient();
		private readonly HttpConfig _config;
		private readonly ILog _logger;
		private readonly IPacker<TReq> _packer;
		private readonly IUnPacker<TResp> _unPacker;
		private readonly bool _cancelAllOnSceneChange;
		private int _sceneLoads;

		public HttpProtoClient(HttpConfig config, ILog logger, IPacker<TReq> packer, IUnPacker<TResp> unPacker, bool cancelAllOnSceneChange = false)
		{
			_config = config;
			_logger = logger;
			_packer = packer;
			_unPacker = unPacker;
			_cancelAllOnSceneChange = cancelAllOnSceneChange;
			SceneManager.sceneLoaded += OnSceneLoaded;
		}

		public IObservable<TResp> Request(TReq request, string module)
		{
			return Observable.FromAsync(async ct =>
			{
				var req = Prepare(request);
				var url = _config.Url + module;
				var scene = _sceneLoads;
				using var content = new ByteArrayContent(_packer.Pack(req));
				content.Headers.ContentType = new MediaTypeHeaderValue("application/octet-stream");
				using var reply = await _http.PostAsync(url, content, ct);
				reply.EnsureSuccessStatusCode();
				var res = _unPacker.UnPack(await reply.Content.ReadAsByteArrayAsync(ct));
				if (_config.Debug)
					_logger?.Debug($"HTTP {url} {req} -> {res}");
				if (_cancelAllOnSceneChange && scene != _sceneLoads)
					SetExpiredStatus(res);
				return res;
			});
		}

		protected virtual TReq Prepare(TReq request) => request;

		protected virtual void SetExpiredStatus(TResp response) { }

		private void OnSceneLoaded(Scene scene, LoadSceneMode mode) => Interlocked.Increment(ref _sceneLoads);

		public void Dispose() => SceneManager.sceneLoaded -= OnSceneLoaded;
	}
}
