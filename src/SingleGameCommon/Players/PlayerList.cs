/*
 * Keeps one player view per device, up to "MaxPlayerCount" (8 by default), and tracks which player
 * indexes are active. OnPlayersDevicesChanged runs from a loop and from the global event bound in
 * Start and unbound in OnDestroy. It grows the pool from the hidden _proto and syncs PlayersCount.
 * It feeds each device to the slot at the same position. It then decides visibility: connected
 * players, or players with a positive real balance, stay shown, and other disconnected players
 * hide after _hideTimeSec. Last, it lays out borders and shows the all-disconnected panel when
 * nothing is visible.
 */
using SolreTec.Common.Device;
using org.ElvoMex.Core;
using org.ElvoMex.Core.MonoBehaviours;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System;
using org.ElvoMex.Tools;

namespace SolreTec.SingleGameCommon.Players
{
    public class PlayerList : MonoBehaviourTool
    {
        #region SerializeFields
        [SerializeField]
        private GameObject _disconnectedAllDevices;
        [SerializeField]
        private APlayerMainBase _proto;
        #endregion SerializeFields

        #region Fields&Properties
        /// <summary>
        /// Set by SetActivePlayer or the removal pass, and cleared once the change is published.
        /// </summary>
        private bool _activePlayersListChanged;
        private readonly List<APlayerMainBase> _players = new();
        private RectTransform _container;
        [SerializeField]
        private float _hideTimeSec = 10;
        /// <summary>
        /// This instance is stored under "ActivePlayerIndexes" in StartThis, so edits change the
        /// model value in place, and Refresh announces them.
        /// </summary>
        private List<int> _activePlayers = new ();
        #endregion Fields&Properties

        public PlayerList()
        {
            AddAwake(AwakeThis);
            AddStart(StartThis);
            AddDestroy(OnDestroyThis);
            AddLoop(OnPlayersDevicesChanged, 0.5f, 0.2f);
        }

        protected void AwakeThis()
        {
            // The prototype is hidden so it never appears as a player. Each clone is activated
            // explicitly.
            _proto.gameObject.SetActive(false);
            _container = GetComponent<RectTransform>();
        }

        protected void StartThis()
        {
            Settings.GlobalModel.EventManager.Bind("OnPlayersDevicesChanged", OnPlayersDevicesChanged);
            Model.Set("ActivePlayerIndexes", _activePlayers);
        }

        protected void OnDestroyThis()
        {
            Settings.GlobalModel.EventManager.UnBind("OnPlayersDevicesChanged", OnPlayersDevicesChanged);
        }

        public virtual void OnPlayersDevicesChanged()
        {
            int maxPlayerCount = Model.Get("MaxPlayerCount", 8);
            List<APlayerDevice> activeDevices = Settings.GlobalModel
                .Get("PlayersDevices", new List<APlayerDevice>())
                .Take(maxPlayerCount)
                .ToList();

            // Slots are only ever added. When devices drop, the extra slots are kept hidden.
            while (_players.Count < activeDevices.Count)
            {
                APlayerMainBase p = CreatePlayer();
                p.gameObject.SetActive(true);
                _players.Add(p);
            }

            // PlayersCount follows the slot count, which never shrinks, not the number of devices.
            if (GlobalModelFields.PlayersCount != _players.Count)
            {
                Settings.Model.Set("PlayersCount", _players.Count);
                GlobalModelFields.PlayersCount = _players.Count;
            }

            for (int i = 0; i < activeDevices.Count; i++)
            {
                // Slot i always receives device i, so slot order follows the device list order.
                _players[i].UpdateDeviceData(activeDevices[i].PlayerIndex, activeDevices[i]);
            }

            int firstActivePlayer = -1;
            for (int i = 0; i < activeDevices.Count; i++)
            {
                APlayerMainBase player = _players[i];

                // A player with no disconnect component counts as connected.
                bool isPlayerDisconnect = GetDisconnectComponent(player.Index)?.DisconnectVisible ?? false;
                if (!isPlayerDisconnect || PlayerHaveBalance(player.Index))
                {
                    SetActivePlayer(player, true);
                    if (firstActivePlayer < 0)
                    {
                        firstActivePlayer = i;
                    }
                    continue;
                }

                // A disconnected player below the threshold is not touched, so it keeps its
                // current visibility and list entry. Example: with 10 s, a player last connected
                // 12 s ago is hidden, and one at 5 s is not.
                TimeSpan? disconnectTime = DateTime.Now - GetDisconnectComponent(player.Index)?.LastConnectTime;
                if ((disconnectTime ?? TimeSpan.Zero).TotalSeconds >= _hideTimeSec)
                {
                    SetActivePlayer(player, false);
                }

                if (player.gameObject.activeSelf && firstActivePlayer < 0)
                {
                    firstActivePlayer = i;
                }
            }

            // Slots without a device are hidden directly rather than through SetActivePlayer.
            // Their indexes leave _activePlayers through the RemoveAll below.
            for (int i = activeDevices.Count; i < _players.Count; i++)
            {
                _players[i].gameObject.SetActive(false);
            }
            // A player whose device is gone leaves the active list.
            _activePlayersListChanged |= _activePlayers.RemoveAll(index => activeDevices.All(d => d.PlayerIndex != index)) > 0;

            if (_activePlayersListChanged)
            {
                _activePlayersListChanged = false;
                Model.Refresh("ActivePlayerIndexes");
                Model.Set("PlayersCountActive", _activePlayers.Count);
            }

            // Only visible slots, in slot order. Position i among these, not the slot index,
            // drives the border layout.
            List<APlayerMainBase> active = _players.Where(p => p.gameObject.activeSelf).ToList();
            if (_container != null)
            {
                for (int i = 0; i < active.Count; i++)
                {
                    active[i].SetBorderSettings(active.Count, i, _container.rect.width);
                }
            }

            if (_disconnectedAllDevices != null)
            {
                // Also shown when there are no devices at all.
                _disconnectedAllDevices.SetActive(active.Count == 0);
            }
        }

        protected virtual bool PlayerHaveBalance(int index)
        {
            // Example: index 2 reads "P2BalanceReal". Any value above zero keeps a disconnected
            // player visible.
            return Settings.Model.GetLong($"P{index}BalanceReal", 0L) > 0;
        }

        protected virtual APlayerMainBase CreatePlayer()
        {
            return Instantiate(_proto, transform);
        }

        /// <summary>
        /// The list only changes on a real membership change, so repeated calls with the same state
        /// raise no flag.
        /// </summary>
        protected virtual void SetActivePlayer(APlayerMainBase player, bool active)
        {
            player.gameObject.SetActive(active);
            if (active)
            {
                if (!_activePlayers.Contains(player.Index))
                {
                    AddActivePlayer(player);
                    _activePlayersListChanged = true;
                }
            }
            else
            {
                if (_activePlayers.Contains(player.Index))
                {
                    RemoveActivePlayer(player);
                    _activePlayersListChanged = true;
                }
            }
        }

        protected virtual void AddActivePlayer(APlayerMainBase player) => _activePlayers.Add(player.Index);
        protected virtual void RemoveActivePlayer(APlayerMainBase player) => _activePlayers.Remove(player.Index);

        /// <summary>
        /// Returns null when no PlayerDisconnect has bound this index.
        /// </summary>
        protected virtual PlayerDisconnectMessage GetDisconnectComponent(int index) => Model.Get(CommonUtils.Field(index, "PlayerComponentDisconnect"), (PlayerDisconnectMessage)null);
    }
}
