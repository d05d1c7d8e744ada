using System;
using SolreTec.Internal.Proto.GalleNo;

namespace SolreTec.WebInternal
{
	public interface IWebGameClient
	{
		IObservable<PWebModuleResponse> Request(PWebModuleRequest gameRequest, string gameModule, string gameSlug);

		void Update(float time);
	}
}
