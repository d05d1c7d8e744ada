/*
 * Polls the screen aspect ratio every frame and writes to the model's IsVerticalOrientation field
 * whether the ratio is below the threshold. Whenever the ratio has moved, it raises
 * OnScreenRatioChanged before recomputing.
 */
using log4net;
using org.ElvoMex.Core;
using UnityEngine;
using ILog = log4net.ILog;

namespace SolreTec.Orientation
{
	public class OrientationControllerStriped : MonoBehaviour
	{
		[SerializeField] private float _horizontalThreshold = 0.8f;
		private float _lastAspectRatio;
		private bool _isVertical;
		
		private ILog _log = LogManager.GetLogger("GAME");
		
		private void Start()
		{
			CheckOrientation(true);
		}

		private void Update()
		{
			// _lastAspectRatio starts at 0, but Start forces a check that records the real ratio
			// before the first Update.
			if (!Mathf.Approximately(GetCurrentAspectRatio(), _lastAspectRatio))
			{
				Settings.Model.EventManager.Invoke("OnScreenRatioChanged");
				CheckOrientation();
			}
		}

		private void CheckOrientation(bool force = false)
		{
			var ratio = GetCurrentAspectRatio();
			
			// For example, 1080x1920 gives 0.56 and counts as vertical, 1920x1080 gives 1.78, and
			// a ratio of exactly 0.8 does not count as vertical.
			_isVertical = ratio < _horizontalThreshold;

			if (force)
				_log.Debug($"--HORIZONTAL--");
			
			Settings.Model.Set("IsVerticalOrientation", _isVertical);
			_log.Debug($"Aspect ratio: {ratio:F2}, Is horizontal: {_isVertical}");
			
			_lastAspectRatio = ratio;
		}
		
		private float GetCurrentAspectRatio()
		{
			return (float)Screen.width / Screen.height;
		}

		public void ForceOrientationCheck()
		{
			CheckOrientation();
		}

		public bool IsVerticalOrientation => _isVertical;
	}
}
