using System.Collections.Generic;
using System.Linq;
using org.ElvoMex.Core.Model;
using org.ElvoMex.Tools;
using SolreTec.Common.Internal.Client;
using SolreTec.Common.Internal.Middleware;

namespace SolreTec.Common
{
	/// <summary>
	/// The games list and lobby flag from the lobby state of server replies; loads a game's scene.
	/// </summary>
	public class GamesService : AResponseHandlerModule
	{
		private readonly GameServiceData _rocket = new GameServiceData
		{
			GameInfo = new GameInternalData { Key = "rocket", Module = "rocket", GameType = EGameType.Rocket }
		};

		public List<GameServiceData> Games { get; private set; } = new List<GameServiceData>();
		public bool IsLobbyEnabled { get; private set; }
		public GameServiceData CurrentRocket => Games.FirstOrDefault(x => x.GameInfo.GameType == EGameType.Rocket) ?? _rocket;

		public GamesService(DynamicModel model, int order) : base(model, order)
		{
		}

		public override void ResponseHandle(MwResponse res)
		{
			if (res.ReloadState != null)
				Model.Set("ReloadStateName", res.ReloadState);
			if (res.LobbyState == null)
				return;
			Games = res.LobbyState.Games;
			IsLobbyEnabled = res.LobbyState.IsLobbyEnabled;
		}

		public bool IsGameAvailable(string key) => Games.Any(x => x.GameInfo.Key == key);

		public void LoadGame(GameServiceData game)
		{
			GlobalModelFields.Internal.CurrentInternalData = game.GameInfo;
			SceneLogger.ChangeScene(game.GameInfo.GameType.ToString());
		}
	}
}
