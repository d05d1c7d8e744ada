/*
 * Connects a game client to its backend: requests go over HTTP, while up to two websocket clients
 * pass PWebModuleEvent messages to the constructor's callback. The event socket opens at
 * construction on a path built from the billing name and token. The generator socket follows the
 * GeneratorInfo in each HTTP response. Sockets are off when WsPrefix is "-" or the module is
 * HTTP-only, and Update must be called regularly to drive them.
 */
using System;
using log4net;
using org.ElvoMex.Core;
using org.ElvoMex.Core.Utils;
using org.ElvoMex.Internal.Http;
using org.ElvoMex.Internal.Tools;
using org.ElvoMex.Tools;
using org.ElvoMex.Tools.Internal;
using SolreTec.Internal.Proto.GalleNo;
using UniRx;
using UnityEngine;
using WebTools = org.ElvoMex.Internal.Transports.WebHelper;

namespace SolreTec.WebInternal
{
	public class WebGameClientModule : IWebGameClient
	{
		protected int Dkf => Settings.GlobalModel.GetInt("Dkf", 1);

		/// <summary>
		/// This reads _isOnlyHttp, so the constructor must assign that field before checking this
		/// property.
		/// </summary>
		protected bool IsTcpEnable => org.ElvoMex.Tools.GlobalModelFields.Internal.WsPrefix != "-" && !_isOnlyHttp;
		protected bool IsDebugMode => Settings.GlobalModel.GetBool("IsDebugMode", true);

		public string Token;
		private HttpWebClient _httpClient;
		private WebTcpClient _generatorClient;
		private WebTcpClient _eventClient;

		private string _clientBaseUrl;
		private string _session;
		private bool _isOnlyHttp = false;

		private Action<PWebModuleEvent> _onReceiveCallback;
		protected ILog Logger = LogManager.GetLogger("Internal");

		public WebGameClientModule(string token, Action<PWebModuleEvent> onReceiveCallback, string clientBaseUrl = null, string session = null, bool isOnlyHttp = false)
		{
			// A missing session gets a fresh GUID, so every HTTP request from this module shares
			// one session.
			if (string.IsNullOrEmpty(session))
				session = Guid.NewGuid().ToString();
			this._session = session;
			Token = token;
			this._onReceiveCallback = onReceiveCallback;
			this._clientBaseUrl = clientBaseUrl;
			this._isOnlyHttp = isOnlyHttp;
			Logger.Info($"<color=blue>Base URL: {this._clientBaseUrl}</color>");
			InitHttpClient();
			
			if (IsTcpEnable)
				CheckAndInitClient(ref _eventClient, $"/v1/events/{org.ElvoMex.Tools.GlobalModelFields.Internal.BillingName}/{Token}");
		}

		public virtual IObservable<PWebModuleResponse> Request(PWebModuleRequest gameRequest, string gameModule, string gameSlug)
		{
			// Token, currency and game are filled in on the caller's own request object before it
			// is sent.
			return _httpClient.Request(PrepareRequest(gameRequest, gameSlug), gameModule)
				.Select(res =>
				{
					// A response without GeneratorInfo leaves the generator socket as it is. One
					// with an empty URL closes the socket.
					if (IsTcpEnable && res.GeneratorInfo != null)
						CheckAndInitClient(ref _generatorClient, res.GeneratorInfo.GeneratorWsUrl);
					return res;
				});
		}

		private void CheckAndInitClient(ref WebTcpClient client, string wsUrl)
		{
			// An empty URL means no socket, so the client is closed and set to null. Otherwise the
			// path is WsPrefix plus the URL; for example, an empty prefix leaves
			// /v1/events/demobill/abc unchanged.
			if (string.IsNullOrEmpty(wsUrl))
			{
				TryDisposeTcpClient(ref client);
				return;
			}
			TryInitTcpClient(ref client, org.ElvoMex.Tools.GlobalModelFields.Internal.WsPrefix + wsUrl);
		}

		public virtual void Update(float time)
		{
			_generatorClient?.Update(time);
			_eventClient?.Update(time);
		}

		public virtual void Dispose()
		{
			DisposeGameModules();
			TryDisposeTcpClient(ref _eventClient);
			_httpClient?.Dispose();
		}

		public void DisposeGameModules()
		{
			TryDisposeTcpClient(ref _generatorClient);
		}

		protected virtual TcpConfig GetTcpConfig(string wsPath)
		{
			// Pings every 2000 ms, and the base URL also serves as the debug URL.
			return new TcpConfig
			{
				WebSocketPath = wsPath,
				WebSocketDebugUrl = _clientBaseUrl,
				PingTimeLoopMs = 2000,
				DebugMode = IsDebugMode,
				InsertLenghtToPacket = 0,
				SendTimeoutMs = 0
			};
		}

		private void InitHttpClient()
		{
			// Falls back to the page URL when no base URL was given. The API part of the URL then
			// reads, for example, v1/api/demobill/.
			var url = !string.IsNullOrEmpty(_clientBaseUrl) ? _clientBaseUrl : Application.absoluteURL;
			var config = new HttpConfig
			{
				Url = WebTools.CombineHttpUrl($"{org.ElvoMex.Tools.GlobalModelFields.Internal.ApiPath}/{org.ElvoMex.Tools.GlobalModelFields.Internal.BillingName}/", url),
				Debug = IsDebugMode
			};
			// Disposing the old client lets ResetConnect rebuild HTTP without leaving the previous
			// client alive.
			_httpClient?.Dispose();
			_httpClient = new HttpWebClient(config, LogManager.GetLogger("HTTP"), _session, true);
		}

		private void TryInitTcpClient(ref WebTcpClient client, string path, bool force = false)
		{
			var overwrite = client?.Config?.WebSocketPath != path;
			// Skips only when the client exists, is connected and already uses this path. A
			// disconnected client or a new path is re-initialised in place, keeping the same
			// instance and its handler.
			if (!force && client != null && client.IsConnected() && !overwrite) return;
			
			Logger.Info("Init ws client on " + path);

			if (client == null)
				client = new WebTcpClient
				{
					OnReceiveResponse = OnReceiveResponse,
				};

			client.Init(GetTcpConfig(path), Logger);
		}

		private void OnReceiveResponse(PWebModuleEvent response)
		{
			_onReceiveCallback?.Invoke(response);
		}

		private void TryDisposeTcpClient(ref WebTcpClient client)
		{
			if (client == null) return;

			Logger.Info("Dispose ws client");
			client.Dispose(); 
			// Setting the field to null through ref makes Update skip it, and the next init
			// creates a new client.
			client = null;
		}

		private PWebModuleRequest PrepareRequest(PWebModuleRequest request, string gameSlug)
		{
			if (string.IsNullOrEmpty(request.Token))
				request.Token = Token;
            if (string.IsNullOrEmpty(request.Currency))
                request.Currency = org.ElvoMex.Tools.GlobalModelFields.Internal.Currency;
			if (string.IsNullOrEmpty(request.Game))
				request.Game = gameSlug;

			return request;
		}

		public void ResetConnect()
		{
			// The event socket stays open; only the generator socket and the HTTP client are
			// rebuilt.
			DisposeGameModules();
			InitHttpClient();
		}
	} // class
}
