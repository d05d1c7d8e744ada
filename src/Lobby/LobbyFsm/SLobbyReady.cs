/*
 * Ready state of the lobby. Selecting a game blocks input and loads that game. Device button
 * events become carousel prev, next and click events, each preceded by a sound. Two handlers are
 * bound to the same "OnDeviceEvent". OnDeviceEventLongPresses tracks a held first or second
 * button, and CheckLongPresses repeats prev or next while the button stays held. OnDeviceEvent
 * acts on releases as short clicks, spaced by CLICK_DELAY, and skips the click when a hold repeat
 * already fired.
 */
using org.ElvoMex.Core.FiniteStateMachine;
using org.ElvoMex.Core;
using org.ElvoMex.Tools;
using SolreTec.Common.Device;
using System;

namespace SolreTec.Lobby.LobbyFsm
{
    public class SLobbyReady : ASLobbyBase
    {
        public override string StateName => "Ready";

        private DateTime _lastInputTime;
        /// <summary>
        /// Milliseconds that must pass between two accepted releases. A single timestamp is shared
        /// by all keys.
        /// </summary>
        private const double CLICK_DELAY = 300;
        private DateTime _lastLongClickInputTime;
        /// <summary>
        /// Milliseconds a button must be held before the first repeat, and between later repeats.
        /// </summary>
        private const double LONG_CLICK_DELAY = 400;
        private bool _firstButtonLongPress = false;
        private bool _secondButtonLongPress = false;
        private bool _wasLongClickChecked = false;

        public SLobbyReady()
            : base()
        {
            AddEnter(EnterThis);
            Bind<GameServiceData>("OnSelectGame", OnSelectGame);
            Bind<ECustomInputCode, bool>("OnDeviceEvent", OnDeviceEventLongPresses);
            Bind<ECustomInputCode, bool>("OnDeviceEvent", OnDeviceEvent);
            AddLoop(CheckLongPresses, 0.11f);
        }

        private void EnterThis()
        {
            GlobalModelFields.DeviceInputAvailable = true;
            GlobalModelFields.Windows.DisconnectWindow = false;
            Log.Info("Lobby Open");
            Settings.Model.Set("CarouselLobbyVisible", true);

            _firstButtonLongPress = false;
            _secondButtonLongPress = false;
            _wasLongClickChecked = false;
        }

        private void OnSelectGame(GameServiceData game)
        {
            GlobalModelFields.DeviceInputAvailable = false;
            GlobalModelFields.Windows.LoadingWindow = true;
            GlobalModelFields.Services.GamesService.LoadGame(game);
        }

        private void OnDeviceEvent(ECustomInputCode key, bool value)
        {
            // A press only clears the repeat marker. Clicks happen on release.
            if (value)
            {
                _wasLongClickChecked = false;
                return;
            }
            // Example: a release accepted at t makes a release at t+200 ms return here. A release
            // at t+350 ms passes, because only accepted releases move _lastInputTime.
            if ((DateTime.UtcNow - _lastInputTime).TotalMilliseconds < CLICK_DELAY)
            {
                return;
            }
            _lastInputTime = DateTime.UtcNow;

            switch (key)
            {
                case ECustomInputCode.FirstButton:
                    // Once the hold has fired a repeat, the release adds no extra Prev.
                    if (!_wasLongClickChecked) InvokeBtnEvent("LobbyCarouselPrev");
                    break;
                case ECustomInputCode.SecondButton:
                    if (!_wasLongClickChecked) InvokeBtnEvent("LobbyCarouselNext");
                    break;
                // The double button and the scroll events are not affected by the hold marker.
                case ECustomInputCode.DoubleButton:
                    InvokeBtnEvent("LobbyCarouselClick");
                    break;
                case ECustomInputCode.ScrollMoveDown:
                    InvokeBtnEvent("LobbyCarouselPrev");
                    break;
                case ECustomInputCode.ScrollMoveUp:
                    InvokeBtnEvent("LobbyCarouselNext");
                    break;
            }
        }

        /// <summary>
        /// A press of one button cancels a hold on the other, and a double-button press cancels
        /// both. Each first or second button event restarts the hold timer, and a release sets its
        /// flag to false.
        /// </summary>
        private void OnDeviceEventLongPresses(ECustomInputCode key, bool value)
        {
            switch (key)
            {
                case ECustomInputCode.FirstButton:
                    _firstButtonLongPress = value;
                    _secondButtonLongPress = false;
                    _lastLongClickInputTime = DateTime.UtcNow;
                    break;
                case ECustomInputCode.SecondButton:
                    _firstButtonLongPress = false;
                    _secondButtonLongPress = value;
                    _lastLongClickInputTime = DateTime.UtcNow;
                    break;
                case ECustomInputCode.DoubleButton:
                    if (value)
                    {
                        _firstButtonLongPress = false;
                        _secondButtonLongPress = false;
                    }
                    break;
                default:
                    break;
            }
            // Right after an event the timestamp is fresh, so this call returns early. The repeats
            // come from the loop.
            CheckLongPresses();
        }

        /// <summary>
        /// Example: the first button is pressed at 0 ms. The first tick after 400 ms fires Prev,
        /// restarts the timer and marks the hold, and the next Prev comes about 400 ms later. The
        /// release then produces no click.
        /// </summary>
        private void CheckLongPresses()
        {
            if (!_firstButtonLongPress && !_secondButtonLongPress) return;

            if ((DateTime.UtcNow - _lastLongClickInputTime).TotalMilliseconds < LONG_CLICK_DELAY) return;

            _lastLongClickInputTime = DateTime.UtcNow;
            _wasLongClickChecked = true;
            if (_firstButtonLongPress)
            {
                InvokeBtnEvent("LobbyCarouselPrev");
            }
            else if (_secondButtonLongPress)
            {
                InvokeBtnEvent("LobbyCarouselNext");
            }
        }

        /// <summary>
        /// The button sound is invoked before the carousel event.
        /// </summary>
        private void InvokeBtnEvent(string eventName)
        {
            Model.EventManager.Invoke("OnSoundManagerPlay", "btn_any");
            Model.EventManager.Invoke(eventName);
        }
    }
}
