using SolreTec.Common.Internal.Client;
using SolreTec.WebInternal;

namespace SolreTec.Common
{
	/// <summary>
	/// The web module of the run and the current scene's game client, which gets its events.
	/// </summary>
	public class GameClientService
	{
		public IWebGameClient WebClient;
		public GameClient GameClient;
	}
}
