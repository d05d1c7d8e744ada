using System.Collections.Generic;
using Google.Protobuf;
using SolreTec.Common.GameComponents.GameEvent;
using ZalmeNo.Internal.Proto.Stellar;

namespace SolreTec.Common.Internal.Middleware
{
	public class MwResponse
	{
		public MwResponseGameStatus Status;
		public string StatusDescription;
		public bool IsExpired;
		public ByteString Trx;
		public MwLobbyState LobbyState;
		public string ReloadState;
		public List<MwGameEvent> GameEvents;
		public PModule GameModule;
		public MwPlinkoResponse ResponsePlinko;
	}

	public class MwLobbyState
	{
		public List<GameServiceData> Games;
		public bool IsLobbyEnabled;
	}

	public enum MwResponseGameStatus
	{
		Ok,
		Error,
		ErrorWrongState,
		ErrorMoreOneBet,
		ErrorWrongBetState,
	}
}
