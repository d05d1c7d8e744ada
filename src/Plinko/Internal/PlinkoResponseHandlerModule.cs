/*
 * Merges the game state carried in Plinko responses into the model and decides when a fresh game
 * subscription is needed. The incoming state is compared with the stored State by CurrentTime, so
 * a state with an older time never replaces a newer one. The chosen state's tick interval, state
 * name and the state itself are then written back. A timer marks the last arrival of a Bet, Win or
 * Lose state; after more than 1.5 seconds without one, NeedGameSubscribe is raised and the timer
 * restarts.
 */
using org.ElvoMex.Core.Model;
using org.ElvoMex.Tools;
using SolreTec.Common.Internal.Client;
using SolreTec.Common.Internal.Middleware;
using ZalmeNo.Internal.Proto.Stellar;
using System;

namespace SolreTec.Plinko.Internal
{
    public class PlinkoResponseHandlerModule : AResponseHandlerModule
    {
        private DateTime _subscribeCheckTimer;

        public PlinkoResponseHandlerModule(DynamicModel model, int order) : base(model, order)
        {
            _subscribeCheckTimer = DateTime.Now;
        }

        public override void ResponseHandle( MwResponse res)
        {
            try
            {
                if (res.ResponsePlinko != null)
                {
                    // A response counts as having no transaction when Trx is null or empty.
                    HandleState(res.ResponsePlinko.GameState, res.Trx == null || res.Trx.IsEmpty);
                }
            }
            catch (Exception err)
            {
                Log.Error($"Response Handle Error: {err}, stackTrace: {err.StackTrace}");
            }
        }

        private void HandleState(MwGameState state, bool isNoTrxResponse)
        {
            if (state == null) return;

            var oldState = Model?.Get<MwGameState>("State", state);

            MwGameState finalGameState = oldState == null || state.CurrentTime >= oldState.CurrentTime ? state : oldState;
            // Only positive tick intervals overwrite TickTime.
            if (finalGameState.TickInterval > 0)
            {
                Model?.Set("TickTime", finalGameState.TickInterval);
            }

            var now = DateTime.Now;

            if (finalGameState.Status == PEventGameState.Bet ||
                finalGameState.Status == PEventGameState.Win ||
                finalGameState.Status == PEventGameState.Lose)
            {
                _subscribeCheckTimer = now;
            }

            if (!isNoTrxResponse && (
                    finalGameState.Status == PEventGameState.Bet ||
                    finalGameState.Status == PEventGameState.Win ||
                    finalGameState.Status == PEventGameState.Lose))
            {
                _subscribeCheckTimer = now;
            }
            else
            {
                // The timer was just reset for Bet, Win and Lose, so only other statuses can pass
                // this check. For example, a state of another status arriving 2 seconds after the
                // last Bet sets NeedGameSubscribe once and restarts the timer.
                if ((now - _subscribeCheckTimer).TotalSeconds > 1.5d)
                {
                    Model?.Set("NeedGameSubscribe", true);
                    _subscribeCheckTimer = now;
                    Log.Debug($"Set NeedGameSubscribe true");
                }
            }

            Model?.Set("RTP", finalGameState.StateName);
            Model?.Set("State", finalGameState);
        }
    }
}
