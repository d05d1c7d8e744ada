/*
 * Holds one step of a ball path: the move direction, the grid cell, the kind of step (next pin,
 * out or win) and the grid object at that cell.
 */
using SolreTec.Plinko.Views.GridObjects;
using UnityEngine;

namespace SolreTec.Plinko.Gameplay
{
	[System.Serializable]
	public struct PathfinderItem
	{
		public enum Directions
		{
			Right,
			BottomRight,
			BottomLeft,
			Left,
			TopLeft,
			TopRight,
		}

		public enum Types
		{
			NextPin,
			Out,
			Win,
		}

		public Directions Direction;
		public Vector2Int GridPos;

		[Space(5.0f)]
		public Types      Type;
		public AGridObject GridObject;

		public readonly bool IsBottomRight => Direction == Directions.BottomRight;
		public readonly bool IsRight => Direction == Directions.Right;
		/// <summary>
		/// True for a plain right move or a down-right diagonal; IsLeftOrDown below mirrors it for
		/// the left side.
		/// </summary>
		public readonly bool IsRightOrDown => IsBottomRight || IsRight;

		public readonly bool IsBottomLeft => Direction == Directions.BottomLeft;
		public readonly bool IsLeft => Direction == Directions.Left;
		public readonly bool IsLeftOrDown => IsBottomLeft || IsLeft;
	}
}
