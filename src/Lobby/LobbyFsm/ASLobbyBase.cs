/*
 * Base for lobby FSM states: every instance adds a loop that calls CheckSystemMsg, and by default
 * that asks CheckNeedChangeScene whether a pending reload state requires leaving the scene.
 */
using org.ElvoMex.Core.FiniteStateMachine;
using org.ElvoMex.Tools;

namespace SolreTec.Lobby.LobbyFsm
{
    public abstract class ASLobbyBase : FSMState
    {
        protected ASLobbyBase()
        {
            AddLoop(CheckSystemMsg, 1.0f, 1.0f);
        }

        protected virtual void CheckSystemMsg()
        {
            CheckNeedChangeScene();
        }

        /// <summary>
        /// Returns true only when a scene change was started. "GameBlocked" and unknown names
        /// return false, so callers go on as usual. "LangUpdateReload" reloads the active scene
        /// under its own name.
        /// </summary>
        protected bool CheckNeedChangeScene()
        {
            switch (CommonUtils.GetReloadStateName())
            {
                case "LangUpdateReload":
                    SceneLogger.ChangeScene(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
                    return true;

                case "GameBlocked":
                    return false;

                case "Update":
                    SceneLogger.ChangeScene("Update");
                    return true;

                default:
                    return false;
            }
        }
    }
}
