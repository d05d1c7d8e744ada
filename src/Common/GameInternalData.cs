namespace SolreTec.Common
{
	/// <summary>
	/// A game as the server knows it: Key is its slug, Module the web module that serves it.
	/// </summary>
	public class GameInternalData
	{
		public string Key;
		public string Module;
		public EGameType GameType;
	}
}
