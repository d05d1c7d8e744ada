/*
 * Websocket requester for web module messages. Incoming events are unpacked and forwarded to
 * OnReceiveResponse, and Send returns an observable for a request.
 */
using System;
using Google.Protobuf;
using org.ElvoMex.Core.Utils;
using org.ElvoMex.Internal;
using org.ElvoMex.Internal.Packets.Tools;
using org.ElvoMex.Internal.Tools;
using org.ElvoMex.Internal.Transports;
using SolreTec.Internal.Proto.GalleNo;
using UnityEngine;

namespace SolreTec.WebInternal
{
	public class WebTcpClient : ClientRequester<PWebModuleRequest, PWebModuleEvent>
	{
		public Action<PWebModuleEvent> OnReceiveResponse { get; set; }
		private Func<PWebModuleRequest> _pingRequestFunc;
		/// <summary>
		/// This is null when no ping factory was given, which is how WebGameClientModule constructs
		/// the client.
		/// </summary>
		protected override PWebModuleRequest PingRequest => _pingRequestFunc?.Invoke();

		public WebTcpClient(Func<PWebModuleRequest> pingRequestFunc = null) : base(
			new SimplePacker<PWebModuleRequest>(),
			new SimpleUnPacker<PWebModuleEvent>(),
			new WebsocketTransport())
		{
			_pingRequestFunc = pingRequestFunc;
			OnReceive = UnpackResponse;
		}

		/// <summary>
		/// Requests need Trx as a GUID string, because Guid.Parse throws otherwise. The parsed GUID
		/// becomes the 16-byte transaction id.
		/// </summary>
		protected override ByteString GetTrx(PWebModuleRequest request) => ByteString.CopyFrom(Guid.Parse(request.Trx).ToByteArray());

		/// <summary>
		/// Events carry no transaction id on this side.
		/// </summary>
		protected override ByteString GetTrx(PWebModuleEvent response) => null;

		protected override void SetExpiredStatus(PWebModuleEvent response)
		{
			
		}

		public IObservable<PWebModuleEvent> Send(PWebModuleRequest request)
		{
			return ObservableSend(request);
		}
		
		private void UnpackResponse(PWebModuleEvent response)
		{
			OnReceiveResponse?.Invoke(response);
		}

	}
}
