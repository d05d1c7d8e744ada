/*
 * Translates between middleware request and response objects and the web module protocol messages
 * for Plinko. Outgoing requests get the base conversion first; then a Plinko request with a bet
 * becomes a "drop" carrying place and bet, and one without a bet becomes "init". Incoming
 * responses get a status derived from the code and error text, plus settings and bet read from the
 * Plinko state when it is present. Pushed events only get an empty Plinko payload and the module
 * tag.
 */
using System.Linq;
using SolreTec.Common.Internal.Middleware;
using SolreTec.Common.Internal.Client;
using ZalmeNo.Internal.Proto.Stellar;
using SolreTec.Internal.Proto.GalleNo;

namespace SolreTec.Plinko.Internal
{
	public class MiddlewareWebConverterPlinko : MiddlewareWebConverter
	{
		public override PWebModuleRequest ToRequest ( MwRequest request )
		{
			var webRequest = base.ToRequest(request);

			// Requests without a Plinko part keep whatever method the base conversion set.
			if (request.RequestPlinko != null)
			{
				if (request.RequestPlinko.Bet != null)
				{
					webRequest.Place = (uint)request.RequestPlinko.Bet.Place;
					webRequest.Bet = (ulong)request.RequestPlinko.Bet.Bet;
					webRequest.Method = "drop";
				}
				else
				{
					webRequest.Method = "init";
				}
			}

			return webRequest;
		}

		public override MwResponse ToResponse ( PWebModuleResponse response, PWebModuleRequest request = null )
		{
			var modelResponse = base.ToResponse(response);
			modelResponse.Status = ConvertResponseStatus((int)response.Code, response.Error);
			modelResponse.StatusDescription = response.Error;

			modelResponse.ResponsePlinko = new MwPlinkoResponse
			{
				GameModule = PModule.PGamesPlinko
			};

			if (response.PlinkoModuleState != null)
			{
				modelResponse.ResponsePlinko.GameSettings = ConvertSettings(response.PlinkoModuleState);
				modelResponse.ResponsePlinko.Bet = ConvertBet(response.PlinkoModuleState);
			}

			return modelResponse;
		}
		
		public override MwResponse EventToResponse ( PWebModuleEvent response )
		{
			var retValue = base.EventToResponse(response);
			retValue.ResponsePlinko = new MwPlinkoResponse();
			retValue.GameModule = PModule.PGamesPlinko;
			return retValue;
		}

		private MwResponseGameStatus ConvertResponseStatus ( int code, string error )
		{
			// A code of 200 means success, and a code of 0 or any 5xx is a generic error. Other
			// codes are sorted by substrings of the error text, falling back to Error. For
			// example, code 400 with "no bet placed on this place" gives ErrorWrongBetState.
			if (code == 200)
				return MwResponseGameStatus.Ok;
			if (code >= 500 || code == 0)
				return MwResponseGameStatus.Error;

			if (error.Contains("wrong phase for action") || error.Contains("wrong action for current place state"))
				return MwResponseGameStatus.ErrorWrongState;

			if (error.Contains("bet already placed on this place"))
				return MwResponseGameStatus.ErrorMoreOneBet;

			if (error.Contains("no bet placed on this place"))
				return MwResponseGameStatus.ErrorWrongBetState;

			return MwResponseGameStatus.Error;
		}

		private MwPlinkoBet ConvertBet(PModulePlinkoState plinkoState)
		{
			// Only the first place and its first drop are read; with no places or no drops, no bet
			// is reported.
			if (plinkoState.Places == null || plinkoState.Places.Count == 0)
				return null;

			var place = plinkoState.Places[0];
			if (place.Drops == null || place.Drops.Count == 0)
				return null;

			var result = place.Drops[0];
			return new MwPlinkoBet
			{
				Place = (int)place.Place,
				Bet = (long)place.Bet,
				Events = result.Events?.ToArray(),
				CupIndex = result.BucketIndex,

				Kf = (long)result.Win,
				TotalKf = (long)result.TotalWin,
				TotalWin = (long)result.TotalPay
			};
		}

		private MwGamePlinkoSettings ConvertSettings( PModulePlinkoState plinkoState)
		{
			// A missing or empty multiplier list yields null settings rather than an empty array.
			if (plinkoState.BucketMultipliers == null || plinkoState.BucketMultipliers.Count == 0)
				return null;

			return new MwGamePlinkoSettings()
			{
				CupMults = plinkoState.BucketMultipliers?.Select(x => (int)x)?.ToArray(),
			};
		}
	}
}
