using System;
using System.Collections.Generic;
using org.ElvoMex.Core;
using SolreTec.Common.Internal.Middleware;
using SolreTec.Plinko.Gameplay;
using UnityEngine;

namespace SolreTec.Plinko.Views.Balls
{
	/// <summary>
	/// A falling ball: from the start position it visits the path's items one step at a time, ends
	/// at the cup, then calls back.
	/// </summary>
	public class PlinkoBall : MonoBehaviourTool
	{
		[SerializeField]
		private float _stepTime = 0.15f;
		[SerializeField]
		private Vector2 _gridStep = new Vector2(60f, 60f);

		public MwPlinkoBet Bet { get; private set; }

		public void BeginDrop(MwPlinkoBet bet, List<PathfinderItem> path, RectTransform start, Quaternion rotation, float delay, Action onEnd)
		{
			Bet = bet;
			transform.localPosition = start.localPosition;
			transform.localRotation = rotation;
			Path.StopPath();
			Path.Wait(delay);
			foreach (var item in path)
				Path.Wait(_stepTime).Action(() => transform.localPosition = GetPosition(start, item));
			Path.Action(() => Log.Info($"Ball of place {bet.Place} in cup {bet.CupIndex}")).Action(onEnd);
		}

		private Vector3 GetPosition(RectTransform start, PathfinderItem item)
		{
			if (item.GridObject)
				return item.GridObject.Position;
			return start.localPosition + new Vector3((item.GridPos.x - item.GridPos.y * 0.5f) * _gridStep.x, -item.GridPos.y * _gridStep.y, 0f);
		}
	}
}
