using org.ElvoMex.Core.FiniteStateMachine;
using org.ElvoMex.Tools;
using SolreTec.Common.Device;
using SolreTec.Common.Tools.Indexing;
using UnityEngine;

namespace SolreTec.SingleGameCommon.Players
{
    /// <summary>
    /// A player slot. Its device's index goes to the slot and its indexed binders, then the slot
    /// binds and runs its player machine from "Init"; the device's connection is written to
    /// "P{i}PlayerDisconnected" on every update.
    /// </summary>
    public abstract class PlayerMain : APlayerMainBase
    {
        [SerializeField]
        private PlayerBorders _borders;
        private FSM _fsm;

        protected PlayerMain()
        {
            AddLoop(() => _fsm?.Update(Time.deltaTime), 0f);
        }

        protected abstract FSM CreatePlayerFsm(int playerIndex);

        protected virtual void Bind()
        {
        }

        public override void UpdateDeviceData(int index, APlayerDevice device = null)
        {
            if (_fsm == null || index != Index)
            {
                Index = index;
                foreach (var binder in GetComponentsInChildren<AIndexedBinder>(true))
                    binder.SetIndex(index);
                Bind();
                _fsm = CreatePlayerFsm(index);
                _fsm.Change("Init");
            }
            if (device != null)
                Model.Set(CommonUtils.Field(index, "PlayerDisconnected"), !device.IsConnected);
        }

        public override void SetBorderSettings(int all, int current, float areaWidth)
        {
            _borders?.SetBorderSettings(all, current, areaWidth, ((RectTransform)transform).rect.width);
        }
    }
}
