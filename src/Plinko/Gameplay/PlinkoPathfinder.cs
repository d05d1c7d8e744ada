using System.Collections.Generic;
using SolreTec.Common.Internal.Middleware;
using SolreTec.Plinko.Views.GridObjects.Cups;
using UnityEngine;

namespace SolreTec.Plinko.Gameplay
{
	/// <summary>
	/// Turns a bet's events into directions over the grid, from the top pin down to the cup of
	/// CupIndex.
	/// </summary>
	public class PlinkoPathfinder : MonoBehaviour
	{
		private static readonly Vector2Int[] Steps =
		{
			new Vector2Int(1, 0), new Vector2Int(1, 1), new Vector2Int(0, 1),
			new Vector2Int(-1, 0), new Vector2Int(-1, -1), new Vector2Int(0, -1),
		};

		[SerializeField]
		private GridCup[] _cups;

		public List<PathfinderItem> FindPath(MwPlinkoBet bet)
		{
			var path = new List<PathfinderItem>();
			var gridPos = new Vector2Int(0, 0);
			foreach (var evt in bet.Events ?? new uint[0])
			{
				var direction = (PathfinderItem.Directions)evt;
				gridPos += Steps[(int)direction];
				path.Add(new PathfinderItem { Direction = direction, GridPos = gridPos, Type = PathfinderItem.Types.NextPin });
			}
			path.Add(new PathfinderItem { GridPos = gridPos, Type = PathfinderItem.Types.Win, GridObject = _cups[bet.CupIndex] });
			return path;
		}
	}
}
