/*
 * Supplies the request that the GameUpdater base sends: the current internal data and the players
 * count. ApplyResponse is empty, so a reply has no effect here beyond what the base does with it.
 */
using org.ElvoMex.Tools;
using SolreTec.Common;
using SolreTec.Common.Internal.Client;
using SolreTec.Common.Internal.Middleware;
using System;

namespace SolreTec.Lobby.Internal
{
    public class LobbyBalanceUpdater : GameUpdater
    {
        public LobbyBalanceUpdater(org.ElvoMex.Core.Model.DynamicModel model, IGameClient gameClient, GameInternalData internalData, bool needGoToDisconnect = true) : base(model, gameClient, internalData, needGoToDisconnect)
        {
        }

        protected override IObservable<MwResponse> Request()
        {
            return GameClient.Request(new MwRequest { InternalData = GlobalModelFields.Internal.CurrentInternalData ,PlayersCount = GlobalModelFields.PlayersCount });
        }

        protected override void ApplyResponse(MwResponse res)
        {
        }
    }
}
