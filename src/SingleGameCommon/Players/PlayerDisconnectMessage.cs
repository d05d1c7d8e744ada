/*
 * Shows or hides a player's unplugged message and records the last moment the player was known to
 * be connected.
 */
using org.ElvoMex.Core.Translation;
using SolreTec.Common.Device;
using System;
using TMPro;
using UnityEngine;

namespace SolreTec.SingleGameCommon.Players
{
    [Serializable]
    public class PlayerDisconnectMessage
    {
        [SerializeField]
        private GameObject _disconnectMessage;
        [SerializeField]
        private TMP_Text _tDisconnectMessage;
        private bool _disconnected = false;

        public bool DisconnectVisible => _disconnected;
        public DateTime LastConnectTime { get; protected set; }

        public void Init(int index)
        {
            // The player index is passed to the translation as an argument.
            _tDisconnectMessage.text = Text.Get("app.game.unplugged", index);
        }

        public void PlayerDeviceUpdate(APlayerDevice device)
        {
            SetDisconnect(!device.IsConnected);
        }

        public void SetDisconnect(bool active)
        {
            _disconnected = active;
            _disconnectMessage.SetActive(active);
            // Every call with false restamps the time, so it holds the last moment seen connected.
            // It uses local time, as PlayerList does when it subtracts from DateTime.Now.
            if (!_disconnected)
            {
                LastConnectTime = DateTime.Now;
            }
        }
    }
}
