using log4net;
using org.ElvoMex.Core.Model;
using SolreTec.Common.Internal.Middleware;

namespace SolreTec.Common.Internal.Client
{
	public abstract class AResponseHandlerModule
	{
		protected static ILog Log = LogManager.GetLogger("GAME");

		public DynamicModel Model { get; }
		public int Order { get; }

		protected AResponseHandlerModule(DynamicModel model, int order)
		{
			Model = model;
			Order = order;
		}

		public abstract void ResponseHandle(MwResponse res);
	}
}
