namespace SolreTec.Common.GameComponents
{
	public enum EGameEventType
	{
		None,
		Jackpot,
		GlobalJackpot,
		FinalBonus,
	}
}
