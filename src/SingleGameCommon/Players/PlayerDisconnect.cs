/*
 * Links a player's "PlayerDisconnected" model field to its PlayerDisconnectMessage. Awake hides
 * the message. Bind publishes the message under the per-index "PlayerComponentDisconnect" field,
 * sets its text and subscribes to changes of the flag, and Unbind drops the subscription.
 */
using SolreTec.Common.Tools.Indexing;
using org.ElvoMex.Tools;
using UnityEngine;
using System;

namespace SolreTec.SingleGameCommon.Players
{
    public class PlayerDisconnect : AIndexedBinder
    {
        [SerializeField]
        private PlayerDisconnectMessage _disconnectMessage;

        public PlayerDisconnectMessage DisconnectMessage => _disconnectMessage;
        public PlayerDisconnect()
        {
            AddAwake(AwakeThis);
        }

        protected void AwakeThis()
        {
            DisconnectMessage.SetDisconnect(false);
        }

        protected override void Bind()
        {
            base.Bind();
            // PlayerList reads this field. Before Bind it finds null and treats the player as
            // connected.
            Model.Set(CommonUtils.Field(Index, "PlayerComponentDisconnect"), _disconnectMessage);
            _disconnectMessage.Init(Index);
            Model.EventManager.Bind(Constants.OnChanged(CommonUtils.Field(Index, "PlayerDisconnected")), OnPlayerDisconnectedChanged);
        }
        protected override void Unbind()
        {
            base.Unbind();
            // Must use the same field name as Bind, or the handler stays subscribed.
            Model.EventManager.UnBind(Constants.OnChanged(CommonUtils.Field(Index, "PlayerDisconnected")), OnPlayerDisconnectedChanged);
        }

        private void OnPlayerDisconnectedChanged()
        {
            // The message is shown when the field is true.
            bool disconnected = Model.GetBool(CommonUtils.Field(Index, "PlayerDisconnected"), false);
            DisconnectMessage.SetDisconnect(disconnected);
        }
    }
}
