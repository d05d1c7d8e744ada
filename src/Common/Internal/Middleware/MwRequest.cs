namespace SolreTec.Common.Internal.Middleware
{
	public class MwRequest
	{
		public GameInternalData InternalData;
		public int PlayersCount;
		public MwPlinkoRequest RequestPlinko;
	}

	public class MwPlinkoRequest
	{
		public MwPlinkoBet Bet;
	}
}
