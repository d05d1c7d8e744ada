using System;
using System.Collections.Generic;
using System.Linq;
using Google.Protobuf;
using Google.Protobuf.Collections;
using SolreTec.Common.GameComponents;
using SolreTec.Common.GameComponents.GameEvent;
using SolreTec.Internal.Proto.GalleNo;

namespace SolreTec.Common.Internal.Middleware
{
	/// <summary>
	/// Turns model requests into web requests, and web replies and events into model responses:
	/// lobby state, trx, game events and reload state.
	/// </summary>
	public class MiddlewareWebConverter
	{
		public virtual PWebModuleRequest ToRequest(MwRequest request)
		{
			return new PWebModuleRequest { PlayersCount = request.PlayersCount };
		}

		public virtual MwResponse ToResponse(PWebModuleResponse response, PWebModuleRequest request = null)
		{
			return new MwResponse
			{
				IsExpired = response.IsExpired,
				Trx = ByteString.CopyFromUtf8(response.Trx),
				LobbyState = ConvertLobbyState(response.LobbyState),
				ReloadState = response.ReloadState,
				GameEvents = ConvertEvents(response.Events)
			};
		}

		public virtual MwResponse EventToResponse(PWebModuleEvent response)
		{
			return new MwResponse
			{
				Trx = ByteString.Empty,
				LobbyState = ConvertLobbyState(response.LobbyState),
				ReloadState = response.ReloadState,
				GameEvents = ConvertEvents(response.Events)
			};
		}

		private static MwLobbyState ConvertLobbyState(PLobbyState state)
		{
			if (state == null)
				return null;
			return new MwLobbyState
			{
				IsLobbyEnabled = state.LobbyEnabled,
				Games = state.Games.Select(x => new GameServiceData
				{
					GameInfo = new GameInternalData { Key = x.Slug, Module = x.Module, GameType = Enum.Parse<EGameType>(x.Type) }
				}).ToList()
			};
		}

		private static List<MwGameEvent> ConvertEvents(RepeatedField<PGameEvent> events)
		{
			return events.Select(x => new MwGameEvent { Type = (EGameEventType)x.Type, Place = x.Place, Amount = x.Amount }).ToList();
		}
	}
}
