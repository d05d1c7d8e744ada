/*
 * Records jackpot, global jackpot and final bonus events from each response into the per-place
 * LastBets list in the model. Each such event becomes a new entry with zero bet and pay factor and
 * the event amount as profit. The entry is inserted at the front, then the list is trimmed to its
 * newest 20 entries and refreshed. Places whose list is absent from the model are skipped.
 */
using System;
using System.Collections.Generic;
using org.ElvoMex.Core;
using org.ElvoMex.Core.Model;
using org.ElvoMex.Tools;
using SolreTec.Common.GameComponents;
using SolreTec.Common.GameComponents.GameEvent;
using SolreTec.Common.Internal.Client;
using SolreTec.Common.Internal.Middleware;
using SolreTec.Plinko.Data;

namespace SolreTec.Plinko.Internal
{
	public class PlinkoWebResponseHandlerModule : AResponseHandlerModule
	{
		/// <summary>
		/// Upper bound on the LastBets entries kept per place; the oldest, at the end of the list,
		/// are dropped first.
		/// </summary>
		private const int LAST_BETS_TRX_CACHE_COUNT = 20;

		public PlinkoWebResponseHandlerModule(DynamicModel model, int order) : base(model, order)
		{ }

		public override void ResponseHandle(MwResponse clientResponse)
		{
			HandleEvents(clientResponse.GameEvents);
		}

		protected virtual void HandleEvents(List<MwGameEvent> gameEvents)
		{
			if (gameEvents == null)
				return;

			foreach (var evt in gameEvents)
			{
				var needAppendToLastBets = evt.Type == EGameEventType.Jackpot || evt.Type == EGameEventType.GlobalJackpot ||
				                           evt.Type == EGameEventType.FinalBonus;
				if (needAppendToLastBets)
				{
					// The path is built from the event's place, so each place keeps its own list.
					var pathBets = CommonUtils.Field(evt.Place, "LastBets");
					var betList = Model.Get<List<LastBetStatisticalData>>(pathBets);

					if (betList != null)
					{
						var betData = new LastBetStatisticalData
						{
							Guid = Guid.NewGuid(),
							Time = DateTime.Now,
							Type = evt.Type switch
							{
								EGameEventType.Jackpot => ELastBetDataType.JP,
								EGameEventType.GlobalJackpot => ELastBetDataType.GLOBAL_JP,
								EGameEventType.FinalBonus => ELastBetDataType.FINAL,
								_ => ELastBetDataType.BET
							},
							Bet = 0,
							OnEnd = false,
							PayKf = 0,
							Profit = evt.Amount
						};

						betList.Insert(0, betData);
						while (betList.Count > LAST_BETS_TRX_CACHE_COUNT)
						{
							betList.RemoveAt(betList.Count - 1);
						}

						Model.Refresh(pathBets);
					}
				}
			}
		}
	}
}
