using System;
using org.ElvoMex.Core;
using org.ElvoMex.Core.Model;
using SolreTec.Common.Internal.Middleware;
using UniRx;

namespace SolreTec.Common.Internal.Client
{
	/// <summary>
	/// Polls the server every 5 seconds and hands each reply to ApplyResponse. A failed poll shows
	/// the disconnect window when needGoToDisconnect is set.
	/// </summary>
	public class GameUpdater : SimpleBehaviourTool
	{
		private readonly Subject<Unit> _shutdown = new Subject<Unit>();
		private readonly GameInternalData _internalData;
		private readonly bool _needGoToDisconnect;

		protected IGameClient GameClient { get; }
		protected DynamicModel Model { get; }

		public GameUpdater(DynamicModel model, IGameClient gameClient, GameInternalData internalData, bool needGoToDisconnect = true)
		{
			Model = model;
			GameClient = gameClient;
			_internalData = internalData;
			_needGoToDisconnect = needGoToDisconnect;
			AddLoop(Poll, 5f, 5f);
		}

		public void Dispose()
		{
			_shutdown.OnNext(Unit.Default);
			_shutdown.OnCompleted();
		}

		protected virtual IObservable<MwResponse> Request()
		{
			return GameClient.Request(new MwRequest { InternalData = _internalData, PlayersCount = GlobalModelFields.PlayersCount });
		}

		protected virtual void ApplyResponse(MwResponse res)
		{
		}

		private void Poll()
		{
			Request().TakeUntil(_shutdown).Subscribe(ApplyResponse, err =>
			{
				Log.Warn("Update failed: " + err.Message);
				if (_needGoToDisconnect)
					GlobalModelFields.Windows.DisconnectWindow = true;
			});
		}
	}
}
