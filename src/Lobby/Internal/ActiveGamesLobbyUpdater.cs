/*
 * Polls the game client for lobby state on a repeating loop and, on each usable reply, raises the
 * "GameUnavailable" flag if the games service no longer offers the current game. TrySendRequest
 * guards each tick, and SendRequest subscribes on the main thread. Dispose fires _shutdown, which
 * ends every pending subscription through TakeUntil.
 */
using log4net;
using org.ElvoMex.Core;
using org.ElvoMex.Core.Model;
using org.ElvoMex.Tools;
using org.ElvoMex.Tools.Internal;
using SolreTec.Common;
using SolreTec.Common.Internal.Client;
using SolreTec.Common.Internal.Middleware;
using ZalmeNo.Internal.Proto.Stellar;
using System;
using UniRx;

namespace SolreTec.Lobby.Internal
{
    public class ActiveGamesLobbyUpdater : SimpleBehaviourTool
    {
        protected readonly static ILog Log = LogManager.GetLogger("GAME");

        private GameInternalData _internalData;
        /// <summary>
        /// Emits once in Dispose. Each request is chained with TakeUntil on it, so replies that
        /// arrive after Dispose are dropped.
        /// </summary>
        private readonly Subject<Unit> _shutdown = new Subject<Unit>();
        private DateTime _responseLastTime = DateTime.UtcNow;


        protected GameInternalData InternalData => _internalData;

        protected IGameClient GameClient { get; }
        protected DynamicModel Model { get; }

        public ActiveGamesLobbyUpdater(DynamicModel model,
            IGameClient gameClient,
            GameInternalData internalData,
            bool needGoToDisconnect = true)
        {
            _responseLastTime = DateTime.UtcNow;
            GameClient = gameClient;
            Model = model;
            _internalData = internalData;

            // Ticks go through TrySendRequest, so a missing or disconnected client skips the tick
            // instead of throwing.
            AddLoop(TrySendRequest, 15.0f, 0.9f);
        }

        public void Dispose()
        {
            _shutdown.OnNext(Unit.Default);
            _shutdown.OnCompleted();
        }

        protected void TrySendRequest()
        {
            if (GameClient == null || !GameClient.IsConnected)
            {
                return;
            }
            SendRequest();
        }

        protected void SendRequest()
        {
            // The request carries the lobby internal data, while LobbyBalanceUpdater sends the
            // current internal data. Results are observed on the main thread because the handler
            // writes to model settings.
            GameClient.Request(new MwRequest
            {
                InternalData = GlobalModelFields.Internal.LobbyInternalData,
                PlayersCount = GlobalModelFields.PlayersCount
            }).TakeUntil(_shutdown).ObserveOnMainThread().Subscribe(res =>
            {
                try
                {
                    if (GameClient == null || res == null)
                    {
                        return;
                    }
                    // The reply time is stamped before the expiry and state checks, so expired or
                    // state-less replies still count as answers.
                    _responseLastTime = DateTime.UtcNow;

                    if (res.IsExpired)
                    {
                        return;
                    }

                    if (res.LobbyState == null)
                    {
                        Log.Warn($"res.LobbyState IS NULL {res}");
                        return;
                    }
                    CheckIsGameStillAvailable();
                }
                catch (Exception ex)
                {
                    Log.Error($"Balance update error: {ex}, stackTrace: {ex.StackTrace}");
                }
            }, err =>
            {
                // StateNotReady refreshes the reply time like a real answer. Every error, this one
                // included, still ends in the "Fail to update" warning.
                if (err is GameTcpException<PPilotStatus> gameTcpException &&
                    gameTcpException.Status == PPilotStatus.StateNotReady)
                {
                    _responseLastTime = DateTime.UtcNow;
                    Log.Warn("Handled StateNotReady");
                }
                Log.Warn("Fail to update active games " + err.Message);
            });
        }

        /// <summary>
        /// Only sets the flag to true, looking the game up by the current internal data key.
        /// Nothing here clears it again.
        /// </summary>
        private void CheckIsGameStillAvailable()
        {
            if (!GlobalModelFields.Services.GamesService.IsGameAvailable(GlobalModelFields.Internal.CurrentInternalData.Key))
            {
                Settings.Model.Set("GameUnavailable", true);
            }
        }
    }
}
