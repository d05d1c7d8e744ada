using System;
using System.Linq;
using org.ElvoMex.Tools.Internal;
using SolreTec.Common.Internal.Middleware;
using SolreTec.Internal.Proto.GalleNo;
using SolreTec.WebInternal;
using UniRx;
using ZalmeNo.Internal.Proto.Stellar;

namespace SolreTec.Common.Internal.Client
{
	/// <summary>
	/// Sends requests through the web module and runs the response handler modules, in their
	/// order, on every reply and event. A reply with an error code fails the request.
	/// </summary>
	public class GameClient : IGameClient
	{
		private readonly MiddlewareWebConverter _converter;
		private readonly IWebGameClient _webClient;
		private readonly AResponseHandlerModule[] _modules;

		public bool IsConnected { get; private set; } = true;

		public GameClient(MiddlewareWebConverter converter, IWebGameClient webClient, params AResponseHandlerModule[] modules)
		{
			_converter = converter;
			_webClient = webClient;
			_modules = modules.OrderBy(x => x.Order).ToArray();
		}

		public IObservable<MwResponse> Request(MwRequest request)
		{
			var webRequest = _converter.ToRequest(request);
			return _webClient.Request(webRequest, request.InternalData.Module, request.InternalData.Key)
				.ObserveOnMainThread()
				.Do(_ => IsConnected = true, _ => IsConnected = false)
				.Select(response =>
				{
					if (response.Code != PPilotStatus.Ok)
						throw new GameTcpException<PPilotStatus>(response.Code, response.Error);
					return Handle(_converter.ToResponse(response, webRequest));
				});
		}

		public void OnEvent(PWebModuleEvent gameEvent) => Handle(_converter.EventToResponse(gameEvent));

		public void Update(float deltaTime) => _webClient.Update(deltaTime);

		private MwResponse Handle(MwResponse response)
		{
			foreach (var module in _modules)
				module.ResponseHandle(response);
			return response;
		}
	}
}
