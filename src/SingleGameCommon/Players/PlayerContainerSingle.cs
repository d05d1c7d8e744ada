/*
 * Single-player container. At start it publishes a players count of one and an active index list
 * holding only index 1. A loop looks up the device with player index 1 in the global
 * "PlayersDevices" list and passes it to _player.
 */
using org.ElvoMex.Core;
using System.Collections.Generic;
using System.Linq;
using org.ElvoMex.Tools;
using SolreTec.Common.Device;
using UnityEngine;

namespace SolreTec.SingleGameCommon.Players
{
    public class PlayerContainerSingle : MonoBehaviourTool
    {
        [SerializeField]
        private PlayerMain _player;
        private const int PLAYER_INDEX = 1;

        /// <summary>
        /// This same list instance is stored in the model at start, so the model always reports
        /// index 1 as active.
        /// </summary>
        private List<int> _activePlayerIndexes = new() { PLAYER_INDEX };

        public PlayerContainerSingle()
        {
            AddStart(StartThis);
            AddLoop(OnPlayersDevicesChanged, 0.5f, 0.2f);
        }

        private void StartThis()
        {
            Model.Set("PlayersCount", 1);
            Settings.GlobalModel.Set("PlayersCount", 1);

            Model.Set("ActivePlayerIndexes", _activePlayerIndexes);
            Model.Set("PlayersCountActive", _activePlayerIndexes.Count);
        }

        public void OnPlayersDevicesChanged()
        {
            APlayerDevice activeDevice = Settings.GlobalModel
                .Get("PlayersDevices", new List<APlayerDevice>())
                .FirstOrDefault(x => x.PlayerIndex == PLAYER_INDEX);
            // Until a device with index 1 appears, the player is not updated.
            if (activeDevice is null) return;
            _player.UpdateDeviceData(activeDevice.PlayerIndex, activeDevice);
        }
    }

}
