/*
 * Drops pooled balls for incoming bets and keeps the row of cups in step with the multipliers held
 * in the model. On awake it builds a ball pool from the prefab under the balls parent. On start it
 * binds the DropNewBall and OnCupMultsChanged events and publishes its live ball list under
 * PlinkoBalls. Each drop rents a ball, adds it to that list and refreshes it, then removes it,
 * refreshes again and returns it to the pool when the drop's callback fires.
 */
using org.ElvoMex.Core;
using org.ElvoMex.Tools;
using SolreTec.Common.Internal.Middleware;
using SolreTec.ObjectPool;
using SolreTec.Plinko.Views.Balls;
using SolreTec.Plinko.Views.GridObjects;
using SolreTec.Plinko.Views.GridObjects.Cups;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SolreTec.Plinko.Gameplay
{
	public class GameBallController : Binder
	{
		[SerializeField]
		private PlinkoBall		_ballPrefab;
		[SerializeField]
		private Transform		_ballsParent;

		[Space]
		[SerializeField]
		private PlinkoPathfinder	_pathfinder;
		[SerializeField]
		private RectTransform		_startBallPosition;
		[SerializeField]
		private AGridObject[]		_startNails;

		[Space]
		[SerializeField]
		private GridCup[]			_cups;

		private GameObjectPool<PlinkoBall> _ballPool;
		private List<PlinkoBall>	   _currentBalls = new List<PlinkoBall>();

		public GameBallController ()
		{
			AddAwake(AwakeThis);
		}

		private void AwakeThis ()
		{
			_ballPool = new GameObjectPool<PlinkoBall>(_ballPrefab, _ballsParent);
			_ballPool.PreloadAsync(5, 5);
		}

		protected override void BindOnStart ()
		{
			this.AutoBind<MwPlinkoBet>("DropNewBall", DropNewBall);
			
			AutoBind("OnCupMultsChanged", OnCupMultsChanged);

			Model.Set("PlinkoBalls", _currentBalls);
		}

		private void DropNewBall ( MwPlinkoBet bet )
		{
			var ball	 = _ballPool.Rent();
			
			_currentBalls.Add(ball);
			Model.Refresh("PlinkoBalls");

			ball.BeginDrop(bet, _pathfinder.FindPath(bet), _startBallPosition, Quaternion.identity, 0f,
				() =>
				{
					_currentBalls.Remove(ball);
					Model.Refresh("PlinkoBalls");
					_ballPool.Return(ball);
				});
		}

		private void OnCupMultsChanged ()
		{
			var mults = Model.Get<int[]>("CupMults");
			var multsLength = mults.Length;

			for (int i = 0; i < _cups.Length; i++)
			{
				// Cups past the end of the multiplier array are hidden; with 9 cups and 7
				// multipliers, cups 7 and 8 are disabled.
				if (i >= multsLength)
				{
					_cups[i].gameObject.SetActive(false);
				}
				else
				{
					_cups[i].gameObject.SetActive(true);

					_cups[i].Multiplier = mults[i];
					_cups[i].Index = i;
				}
			}
		}
	}
}
