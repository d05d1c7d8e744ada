/*
 * Gives a component lazily cached access to its transform as a RectTransform, which is null on an
 * object with a plain Transform.
 */
using org.ElvoMex.Core;
using UnityEngine;

namespace SolreTec.Piggy.Base
{
	public class MonoBehaviourTool2D : MonoBehaviourTool
	{
		private RectTransform _rectTransform;

		public RectTransform RectTransform
		{
			get
			{
				if (!_rectTransform)
					_rectTransform = transform as RectTransform;
				return _rectTransform;
			}
		}
	}
}
