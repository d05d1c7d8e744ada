/*
 * Sets the same local rotation on every listed transform, using the Euler angles configured for
 * the current orientation.
 */
using UnityEngine;

namespace SolreTec.Orientation
{
	public class ObjectsRotationOrientation : AGameOrientationObject
	{
		[SerializeField] private Transform[] _objectsToRotate;
		[SerializeField] private Vector3 _horizontalRotation;
		[SerializeField] private Vector3 _verticalRotation;

		protected override void OnSetHorizontal()
		{
		    base.OnSetHorizontal();
			// The angles are in degrees and are converted once per call. The result replaces any
			// existing local rotation rather than adding to it.
			var quat = Quaternion.Euler(_horizontalRotation);
			if (_objectsToRotate != null)
	            foreach (var item in _objectsToRotate)
	            	item.localRotation = quat;
		}

		protected override void OnSetVertical()
		{
		    base.OnSetVertical();
			var quat = Quaternion.Euler(_verticalRotation);
			if (_objectsToRotate != null)
	            foreach (var item in _objectsToRotate)
	            	item.localRotation = quat;
		}
	}
}
