/*
 * Animates a Graphic's alpha and the object's local scale between start and end values along a
 * blend curve. An optional random delay comes first, and when looping the animation restarts
 * itself.
 */
using org.ElvoMex.Core;
using org.ElvoMex.Core.Utils;
using org.ElvoMex.Tools;
using org.ElvoMex.Tools.Anims;
using UnityEngine;
using UnityEngine.UI;

namespace SolreTec.Piggy.Blends
{
	[RequireComponent(typeof(Graphic))]
	public class AxAnimBlendTwoColorScaleRandomDelay : AxAnimBlend
	{
		[SerializeField] private float _delayMin;
		[SerializeField] private float _delayMax;
		[SerializeField, Space] protected float _alphaStart;
		[SerializeField] protected float _alphaEnd;
		[SerializeField, Space] private Vector3 _scaleStart;
		[SerializeField] private Vector3 _scaleEnd;
		[SerializeField, Space] private bool _lerpClamped = true;

		private Graphic _graphic;

		protected virtual void SetInitValues()
		{
			SetValues(0f);
		}

		protected override void Awake()
		{
			// _graphic is fetched before base.Awake, so it is already set for anything that
			// base.Awake triggers.
			_graphic = GetComponent<Graphic>();
			base.Awake();
		}

		public override void Play()
		{
			// Snapping to the start values first keeps the previous run's last frame from showing
			// during the delay.
			SetInitValues();
			Path?.StopPath();
			Path = org.ElvoMex.Core.Path.CPath.Create();
			// The delay is drawn only when both bounds are positive, so a zero in either starts
			// the easing at once. Each loop pass draws a new delay, because Play is queued again
			// at the end of the path.
			if (this._delayMin > 0.0 && this._delayMax > 0.0)
				Path.Wait(Random.Range(this._delayMin, this._delayMax));
			EasingTools.GetEasingFunc(easingType).Invoke(this.Path, time, 0.0f, durationCurve,
				f => SetValuesWithLog(blend.Evaluate(f), f));
			if (loop)
				Path.Action(Play);
		}

		protected override void SetValues(float f)
		{
			_graphic.color = _graphic.color.SetA(Mathf.Clamp01(Mathf.Lerp(_alphaStart, _alphaEnd, f)));
			// Vector3.Lerp clamps f to 0..1 and the manual formula does not. With start 1, end 2
			// and f 1.2, the scale becomes 2 when clamped and 2.2 when not. Alpha is always
			// clamped.
			if (_lerpClamped)
				transform.localScale = Vector3.Lerp(_scaleStart, _scaleEnd, f);
			else
				transform.localScale = new Vector3(f * _scaleEnd.x + (1f - f) * _scaleStart.x,
					f * _scaleEnd.y + (1f - f) * _scaleStart.y, f * _scaleEnd.z + (1f - f) * _scaleStart.z);
		}
	}
}
