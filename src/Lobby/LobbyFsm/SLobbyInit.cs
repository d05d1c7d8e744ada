/*
 * First lobby state. On entry it blocks input and shows the loading window. A loop then sends a
 * single info request through the game client. Once the reply arrives with no scene change
 * pending, and the one-shot InitAvailable has run, InitComplete restores input and changes to
 * "Ready". If no request has started within _tryConnectWaitSeconds, the current rocket game is
 * loaded instead.
 */
using org.ElvoMex.Core;
using org.ElvoMex.Tools;
using System;
using UniRx;

namespace SolreTec.Lobby.LobbyFsm
{
    public class SLobbyInit : ASLobbyBase
    {
        public override string StateName => "Init";

        /// <summary>
        /// Allows one request in flight at a time. Only the error path clears it, so a failed
        /// request is sent again on a later tick.
        /// </summary>
        private bool _isRequesting;
        private bool _isRequestComplete;
        private bool _isInitAvailable;
        private bool _isRocketLoading;
        private double _tryConnectWaitSeconds = 10.5;
        private DateTime _connectStartTime;

        public SLobbyInit() : base()
        {
            AddEnter(EnterThis);
            AddOne(InitAvailable, 2.5f);
            AddLoop(GetFirstInfo, 0.5f, 0.1f);
            AddLoop(InitComplete, 0.1f);
        }

        private void EnterThis()
        {
            _isRequesting = false;
            GlobalModelFields.DeviceInputAvailable = false;
            GlobalModelFields.Windows.LoadingWindow = true;
            _connectStartTime = DateTime.UtcNow;

        }

        /// <summary>
        /// Left empty so that the base loop cannot change scenes during init. The reply handler
        /// runs CheckNeedChangeScene itself instead.
        /// </summary>
        protected override void CheckSystemMsg() {}

        private void GetFirstInfo()
        {
            if (_isRequestComplete ||
                _isRequesting ||
                _isRocketLoading)
            {
                return;
            }

            // The timeout is measured from state entry. It is checked only when no request is in
            // flight, so a request that never answers stalls init. Rocket is loaded only once,
            // also when there is no game client.
            if ((DateTime.UtcNow - _connectStartTime).TotalSeconds >= _tryConnectWaitSeconds)
            {
                _isRocketLoading = true;
                LoadRocket();
                return;
            }

            if (GlobalModelFields.Services.GameClientService.GameClient == null)
            {
                return;
            }

            _isRequesting = true;
            SendRequestInfo();

        }

        private void SendRequestInfo()
        {
            GlobalModelFields.Services.GameClientService.GameClient.Request(new Common.Internal.Middleware.MwRequest
            {
                InternalData = GlobalModelFields.Internal.CurrentInternalData,
                PlayersCount = GlobalModelFields.PlayersCount
            }).ObserveOnMainThread().Subscribe(res =>
            {
                // When a scene change starts, _isRequestComplete stays false and _isRequesting
                // stays true, so init neither completes nor sends again.
                if (!CheckNeedChangeScene())
                {
                    _isRequestComplete = true;
                }
            }, err =>
            {
                _isRequesting = false;
                Log.Error(err);
            });
        }

        private void LoadRocket()
        {
            GlobalModelFields.DeviceInputAvailable = false;
            GlobalModelFields.Windows.LoadingWindow = true;
            GlobalModelFields.Services.GamesService.LoadGame(GlobalModelFields.Services.GamesService.CurrentRocket);
        }

        private void InitAvailable()
        {
            _isInitAvailable = true;
        }

        /// <summary>
        /// Both the reply and the one-shot delay are required, in either order. Whichever arrives
        /// last lets the next tick change state.
        /// </summary>
        private void InitComplete()
        {
            if (!_isRequestComplete || !_isInitAvailable)
            {
                return;
            }

            GlobalModelFields.DeviceInputAvailable = true;
            GlobalModelFields.Windows.LoadingWindow = false;
            Parent.Change("Ready");
        }
    }
}
