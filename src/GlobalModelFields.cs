using org.ElvoMex.Core;
using SolreTec.Common;

namespace SolreTec
{
	/// <summary>
	/// App-wide fields. Flags and counts live in the global model under the same names, so views
	/// can bind them.
	/// </summary>
	public static class GlobalModelFields
	{
		public static bool DeviceInputAvailable
		{
			get => Settings.GlobalModel.GetBool(nameof(DeviceInputAvailable));
			set => Settings.GlobalModel.Set(nameof(DeviceInputAvailable), value);
		}

		public static int PlayersCount
		{
			get => Settings.GlobalModel.GetInt(nameof(PlayersCount));
			set => Settings.GlobalModel.Set(nameof(PlayersCount), value);
		}

		public static class Windows
		{
			public static bool LoadingWindow
			{
				get => Settings.GlobalModel.GetBool(nameof(LoadingWindow));
				set => Settings.GlobalModel.Set(nameof(LoadingWindow), value);
			}

			public static bool DisconnectWindow
			{
				get => Settings.GlobalModel.GetBool(nameof(DisconnectWindow));
				set => Settings.GlobalModel.Set(nameof(DisconnectWindow), value);
			}
		}

		public static class Services
		{
			public static GamesService GamesService;
			public static GameClientService GameClientService;
		}

		public static class Internal
		{
			public static GameInternalData CurrentInternalData;
			public static GameInternalData LobbyInternalData;
		}
	}

	public enum EGameType
	{
		Lobby,
		Rocket,
		Plinko,
	}

	public class GameServiceData
	{
		public GameInternalData GameInfo;
	}
}
