/*
 * While the lobby is enabled, this loads the rocket game after _openTime seconds without player
 * input, measured from the "LastPlayerInput" model field. It runs once at start and then on a
 * loop.
 */
using org.ElvoMex.Tools;
using System;
using System.Linq;
using UnityEngine;

namespace SolreTec.Lobby
{
    public class OpenRocketChecker : org.ElvoMex.Core.Binder
    {
        [SerializeField]
        private double _openTime = 600;
        public OpenRocketChecker()
        {
            AddStart(CheckNeedOpenRocket);
            AddLoop(CheckNeedOpenRocket, 1f);
        }
        private void CheckNeedOpenRocket()
        {
            if (!GlobalModelFields.Services.GamesService.IsLobbyEnabled)
            {
                return;
            }
            // The first check only seeds the timestamp, so the countdown starts now rather than
            // from a default date.
            if (!Model.ContainsKey("LastPlayerInput"))
            {
                Model.Set("LastPlayerInput", DateTime.UtcNow);
                return;
            }
            DateTime lastPlayerInput = Model.Get("LastPlayerInput", new DateTime());
            // Example: with 600 seconds, the rocket opens ten minutes after the last input.
            if ((DateTime.UtcNow - lastPlayerInput).TotalSeconds < _openTime)
            {
                return;
            }
            // The timestamp is reset before loading, so the next tick does not start the load
            // again.
            Model.Set("LastPlayerInput", DateTime.UtcNow);
            GlobalModelFields.DeviceInputAvailable = false;
            GlobalModelFields.Windows.LoadingWindow = true;
            GlobalModelFields.Services.GamesService.LoadGame(
                GlobalModelFields.Services.GamesService.Games.First(x => x.GameInfo.GameType == EGameType.Rocket)
            );
        }
    }
}
