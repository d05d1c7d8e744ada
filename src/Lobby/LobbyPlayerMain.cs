/*
 * Lobby player view whose FSM holds only the empty SPLobbyInit state. Bind writes the translated
 * balance caption followed by the player's Index.
 */
using org.ElvoMex.Core.FiniteStateMachine;
using org.ElvoMex.Core.Translation;
using SolreTec.SingleGameCommon.Players;
using TMPro;
using UnityEngine;

namespace SolreTec.Lobby
{
    public class LobbyPlayerMain : PlayerMain
    {
        [SerializeField]
        private TMP_Text _balanceText;
        protected override FSM CreatePlayerFsm(int playerIndex)
        {
            FSM fsm = new FSM();
            fsm.Add(new SPLobbyInit());
            return fsm;
        }
        protected override void Bind()
        {
            // The label is set after the base binding, so it reads Index as the base left it.
            base.Bind();
            _balanceText.text = $"{Text.Get("app.game.balance")} #{Index}";
        }
    }
}
