/*
 * Turns game state updates into play and win transitions. Each MwGameState, whether it arrives
 * through OnStateChanged or is re-read from the model on enable, goes to ApplyState. SetPlayState
 * or SetWinState fires only when the status changes to Play or Win.
 */
using org.ElvoMex.Core;
using SolreTec.Common.Internal.Middleware;
using ZalmeNo.Internal.Proto.Stellar;
using UnityEngine;

namespace SolreTec.Piggy.Base
{
    public abstract class APiggyStateBehaviour : Binder
    {
        [SerializeField] private bool _setStateOnEnable = true;
        private PEventGameState _status;
        private MwGameState _stateCurrent;
        private org.ElvoMex.Core.Path.CPath _pathBetToPlay;
        private bool _isPlaying;

        protected APiggyStateBehaviour()
        {
            // Registers EnableComponent as an enable handler with the base Binder.
            AddEnable(EnableComponent);
        }

        protected MwGameState StateCurrent => _stateCurrent;
        protected MwGameState StateModel => Model.Get<MwGameState>("State", null);

        protected override void BindOnStart()
        {
            base.BindOnStart();
            AutoBind<MwGameState>("OnStateChanged", OnStateChanged);
        }

        protected virtual void ApplyState(MwGameState state)
        {
        }

        protected virtual void EnableComponent()
        {
            if (_setStateOnEnable)
                AddOne(RefreshState);
        }

        private void RefreshState()
        {
            if (StateModel != null)
                OnStateChanged(StateModel);
        }

        protected virtual void PreApplyStatus(PEventGameState gameStatus)
        {
        }

        protected void OnStateChanged(MwGameState state)
        {
            _stateCurrent = state;
            this.ApplyState(state);

			// Repeated updates with the same status, or no status, refresh ApplyState only and
			// never re-trigger the play or win handlers.
			if (this._status == state.Status || state.Status == PEventGameState.None)
				return;
			this._status = state.Status;
			PreApplyStatus(state.Status);
			_pathBetToPlay?.Clear();
			switch (state.Status)
			{
				case PEventGameState.Play:
					// A Play, then Win, then Play sequence calls SetPlayState, SetWinState and
					// SetPlayState again, because any non-Play status clears _isPlaying below.
					if (!this._isPlaying)
					{
						this._isPlaying = true;
						this.SetPlayState();
					}
					break;
				case PEventGameState.Win:
					this.SetWinState();
					break;
				// Any other status is logged as an error but is still recorded as the current
				// status.
				default:
					Log.Error("Error: ArgumentOutOfRangeException = " + this._status.ToString());
					break;
			}
			if (state.Status != PEventGameState.Play)
				this._isPlaying = false;
		}

		protected abstract void SetPlayState();
		protected abstract void SetWinState();
	}
}
