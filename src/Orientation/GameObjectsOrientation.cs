/*
 * Shows one set of objects per orientation and deactivates the other set first. An object listed
 * in both sets stays active, because activation runs last.
 */
using UnityEngine;

namespace SolreTec.Orientation
{
	public class GameObjectsOrientation : AGameOrientationObject
	{
		[SerializeField] private GameObject[] _horizontalObjects;
		[SerializeField] private GameObject[] _verticalObjects;

		protected override void OnSetHorizontal()
		{
			base.OnSetHorizontal();
			// Either array may be null and is then skipped.
			if(_verticalObjects != null)
				foreach (var item in _verticalObjects)
					item.SetActive(false);
			if(_horizontalObjects != null)
				foreach (var item in _horizontalObjects)
					item.SetActive(true);
		}

		protected override void OnSetVertical()
		{
			base.OnSetVertical();
			if(_horizontalObjects != null)
				foreach (var item in _horizontalObjects)
					item.SetActive(false);
			if(_verticalObjects != null)
				foreach (var item in _verticalObjects)
					item.SetActive(true);
		}
	}
}
