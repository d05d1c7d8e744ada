using System;

namespace SolreTec.Plinko.Data
{
	public enum ELastBetDataType
	{
		BET,
		JP,
		GLOBAL_JP,
		FINAL,
	}

	public class LastBetStatisticalData
	{
		public Guid Guid;
		public DateTime Time;
		public ELastBetDataType Type;
		public long Bet;
		public bool OnEnd;
		public long PayKf;
		public long Profit;
	}
}
