using ZalmeNo.Internal.Proto.Stellar;

namespace SolreTec.Common.Internal.Middleware
{
	public class MwPlinkoResponse
	{
		public PModule GameModule;
		public MwGamePlinkoSettings GameSettings;
		public MwPlinkoBet Bet;
		public MwGameState GameState;
	}

	public class MwGamePlinkoSettings
	{
		public int[] CupMults;
	}

	/// <summary>
	/// One drop: its path as direction events, the cup it ends in and its win.
	/// </summary>
	public class MwPlinkoBet
	{
		public int Place;
		public long Bet;
		public uint[] Events;
		public int CupIndex;
		public long Kf;
		public long TotalKf;
		public long TotalWin;
	}

	public class MwGameState
	{
		public PEventGameState Status;
		public long CurrentTime;
		public float TickInterval;
		public string StateName;
	}
}
