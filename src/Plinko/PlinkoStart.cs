using System;
using System.Collections.Generic;
using org.ElvoMex.Core;
using org.ElvoMex.Tools;
using SolreTec.Common.Device;
using SolreTec.Common.Internal.Client;
using SolreTec.Common.Internal.Middleware;
using SolreTec.Lobby.Internal;
using SolreTec.Plinko.Data;
using SolreTec.Plinko.Internal;
using UnityEngine;

namespace SolreTec.Plinko
{
	/// <summary>
	/// Starts the Plinko scene: its game client, "init" for the cup multipliers, a drop for the
	/// place of each pressed button, and the watch over the game's availability.
	/// </summary>
	public class PlinkoStart : MonoBehaviourTool
	{
		[SerializeField]
		private long _bet = 10;
		private GameClient _gameClient;
		private ActiveGamesLobbyUpdater _activeGamesUpdater;

		public PlinkoStart()
		{
			AddAwake(AwakeThis);
			AddStart(StartThis);
			AddLoop(UpdateThis, 0f);
			AddDestroy(() => _activeGamesUpdater.Dispose());
		}

		private void AwakeThis()
		{
			_gameClient = new GameClient(new MiddlewareWebConverterPlinko(), GlobalModelFields.Services.GameClientService.WebClient, GlobalModelFields.Services.GamesService,
				new PlinkoResponseHandlerModule(Model, 1), new PlinkoWebResponseHandlerModule(Model, 2));
			GlobalModelFields.Services.GameClientService.GameClient = _gameClient;
			_activeGamesUpdater = new ActiveGamesLobbyUpdater(Model, _gameClient, GlobalModelFields.Internal.CurrentInternalData);
			Model.EventManager.Bind<ECustomInputCode, bool, int>("OnDeviceEvent", OnDeviceEvent);
			for (var place = 1; place <= Model.Get("MaxPlayerCount", 8); place++)
				Model.Set(CommonUtils.Field(place, "LastBets"), new List<LastBetStatisticalData>());
		}

		private void StartThis()
		{
			Send(null).Subscribe(res =>
			{
				if (res.ResponsePlinko.GameSettings != null)
					Model.Set("CupMults", res.ResponsePlinko.GameSettings.CupMults);
				GlobalModelFields.DeviceInputAvailable = true;
				GlobalModelFields.Windows.LoadingWindow = false;
			}, err => Log.Error(err));
		}

		private void UpdateThis()
		{
			_gameClient.Update(Time.deltaTime);
			_activeGamesUpdater.Update(Time.deltaTime);
		}

		private void OnDeviceEvent(ECustomInputCode key, bool pressed, int place)
		{
			if (!pressed)
				return;
			Send(new MwPlinkoBet { Place = place, Bet = _bet }).Subscribe(res =>
			{
				if (res.ResponsePlinko.Bet != null)
					Model.EventManager.Invoke("DropNewBall", res.ResponsePlinko.Bet);
			}, err => Log.Error(err));
		}

		private IObservable<MwResponse> Send(MwPlinkoBet bet)
		{
			return _gameClient.Request(new MwRequest
			{
				InternalData = GlobalModelFields.Internal.CurrentInternalData,
				PlayersCount = GlobalModelFields.PlayersCount,
				RequestPlinko = new MwPlinkoRequest { Bet = bet }
			});
		}
	}
}
