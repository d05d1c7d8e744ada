/*
 * Moves a fixed list of transforms between a landscape parent and a portrait parent on each
 * orientation change. It can also snap them to the new parent's origin and reset them to unit
 * scale.
 */
using UnityEngine;

namespace SolreTec.Orientation
{
	public class ObjectsParentOrientation : AGameOrientationObject
	{
		[SerializeField] private Transform[] _objectsToTransfer;
		[SerializeField] private Transform _horizontalParent;
		[SerializeField] private Transform _verticalParent;
		[SerializeField] private bool _setZeroPosOnTransfer = true;
		[SerializeField] private bool _resetScaleOnTransfer;

		protected override void OnSetHorizontal()
		{
			base.OnSetHorizontal();
			if (_objectsToTransfer != null)
				foreach (var item in _objectsToTransfer)
				{
					// SetParent keeps the world pose by default, so the local position and scale
					// are recomputed against the new parent. The two flags below overwrite those
					// values afterwards.
					item.SetParent(_horizontalParent);
					if (_setZeroPosOnTransfer)
						item.localPosition = Vector3.zero;
                    if (_resetScaleOnTransfer)
                        item.localScale = Vector3.one;
				}
		}

		protected override void OnSetVertical()
		{
			base.OnSetVertical();
			if (_objectsToTransfer != null)
				foreach (var item in _objectsToTransfer)
				{
					item.SetParent(_verticalParent);
					if (_setZeroPosOnTransfer)
						item.localPosition = Vector3.zero;
                    if (_resetScaleOnTransfer)
                        item.localScale = Vector3.one;
                }
		}
	}
}
