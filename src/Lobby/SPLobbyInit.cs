/*
 * An empty state named "Init", the only state in the lobby player's FSM.
 */
using org.ElvoMex.Core.FiniteStateMachine;

namespace SolreTec.Lobby
{
    public class SPLobbyInit : FSMState
    {
        public override string StateName => "Init";
    }
}
