using System;
using SolreTec.Common.Internal.Middleware;

namespace SolreTec.Common.Internal.Client
{
	public interface IGameClient
	{
		bool IsConnected { get; }

		IObservable<MwResponse> Request(MwRequest request);
	}
}
