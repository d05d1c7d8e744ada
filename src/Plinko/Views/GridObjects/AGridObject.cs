using UnityEngine;

namespace SolreTec.Plinko.Views.GridObjects
{
	/// <summary>
	/// An object on the Plinko grid that a ball can reach.
	/// </summary>
	public abstract class AGridObject : MonoBehaviour
	{
		public Vector3 Position => transform.localPosition;
	}
}
