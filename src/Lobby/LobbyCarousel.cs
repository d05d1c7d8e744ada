using System.Collections.Generic;
using org.ElvoMex.Core;

namespace SolreTec.Lobby
{
    /// <summary>
    /// The lobby's games carousel: prev and next move over the games, click selects the shown one.
    /// </summary>
    public class LobbyCarousel : Binder
    {
        private int _index;

        private List<GameServiceData> Games => GlobalModelFields.Services.GamesService.Games;

        protected override void BindOnStart()
        {
            base.BindOnStart();
            AutoBind("LobbyCarouselPrev", () => Move(-1));
            AutoBind("LobbyCarouselNext", () => Move(1));
            AutoBind("LobbyCarouselClick", Click);
        }

        private void Move(int step)
        {
            if (Games.Count == 0)
                return;
            _index = ((_index + step) % Games.Count + Games.Count) % Games.Count;
            Model.Set("CarouselGame", Games[_index].GameInfo.Key);
        }

        private void Click()
        {
            if (Games.Count > 0)
                Model.EventManager.Invoke("OnSelectGame", Games[_index % Games.Count]);
        }
    }
}
