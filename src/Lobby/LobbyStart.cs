using org.ElvoMex.Core;
using org.ElvoMex.Core.FiniteStateMachine;
using SolreTec.Common;
using SolreTec.Common.Internal.Client;
using SolreTec.Common.Internal.Middleware;
using SolreTec.Lobby.Internal;
using SolreTec.Lobby.LobbyFsm;
using SolreTec.WebInternal;
using UnityEngine;

namespace SolreTec.Lobby
{
    /// <summary>
    /// Starts the lobby scene: once per run it loads the web parameters and creates the web
    /// module and services; then it runs the lobby machine from "Init" and the balance poll.
    /// </summary>
    public class LobbyStart : MonoBehaviourTool
    {
        private GameClient _gameClient;
        private FSM _fsm;
        private LobbyBalanceUpdater _balanceUpdater;

        public LobbyStart()
        {
            AddAwake(AwakeThis);
            AddLoop(UpdateThis, 0f);
            AddDestroy(() => _balanceUpdater.Dispose());
        }

        public static void LoadServices()
        {
            GalleNoTools.LoadInfo();
            var webClient = new WebGameClientModule(GalleNoTools.GetParam("TOKEN", "token", ""),
                evt => GlobalModelFields.Services.GameClientService.GameClient?.OnEvent(evt));
            GlobalModelFields.Internal.LobbyInternalData = new GameInternalData { Key = "lobby", Module = "lobby", GameType = EGameType.Lobby };
            GlobalModelFields.Services.GamesService = new GamesService(Settings.GlobalModel, 0);
            GlobalModelFields.Services.GameClientService = new GameClientService { WebClient = webClient };
        }

        private void AwakeThis()
        {
            if (GlobalModelFields.Services.GameClientService == null)
                LoadServices();
            GlobalModelFields.Internal.CurrentInternalData = GlobalModelFields.Internal.LobbyInternalData;
            _gameClient = new GameClient(new MiddlewareWebConverter(), GlobalModelFields.Services.GameClientService.WebClient, GlobalModelFields.Services.GamesService);
            GlobalModelFields.Services.GameClientService.GameClient = _gameClient;

            _fsm = new FSM();
            _fsm.Add(new SLobbyInit());
            _fsm.Add(new SLobbyReady());
            _fsm.Change("Init");
            _balanceUpdater = new LobbyBalanceUpdater(Model, _gameClient, GlobalModelFields.Internal.CurrentInternalData);
        }

        private void UpdateThis()
        {
            _gameClient.Update(Time.deltaTime);
            _fsm.Update(Time.deltaTime);
            _balanceUpdater.Update(Time.deltaTime);
        }
    }
}
