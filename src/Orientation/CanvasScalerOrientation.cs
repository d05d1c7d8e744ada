/*
 * Switches a CanvasScaler's reference resolution between a landscape size and a portrait size, by
 * default 1920x1080 and 1080x1920, whenever the base class reports an orientation change.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SolreTec.Orientation
{
	public class CanvasScalerOrientation : AGameOrientationObject
	{
		[SerializeField] private Vector2 _horizontalOrientation = new Vector2(1920, 1080);
		[SerializeField] private Vector2 _verticalOrientation = new Vector2(1080, 1920);
		[SerializeField] private CanvasScaler _canvasScaler;

		protected override void OnSetHorizontal()
		{
			base.OnSetHorizontal();
		    _canvasScaler.referenceResolution = _horizontalOrientation;
		}

		protected override void OnSetVertical()
		{
			base.OnSetVertical();
		    _canvasScaler.referenceResolution = _verticalOrientation;
		}
	}
}
