using SolreTec.Common.GameComponents;

namespace SolreTec.Common.GameComponents.GameEvent
{
	public class MwGameEvent
	{
		public EGameEventType Type;
		public int Place;
		public long Amount;
	}
}
