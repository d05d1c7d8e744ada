// Replacement of the in-house framework org.ElvoMex: easing and blend animations.
using System;
using org.ElvoMex.Core;
using org.ElvoMex.Core.Path;
using UnityEngine;

namespace org.ElvoMex.Tools.Anims
{
	public enum EEasingType
	{
		Linear,
		InQuad,
		OutQuad,
	}

	// Adds to the path, after the delay, a step of the given time that hands the eased 0..1 value
	// on; the duration curve, when set, remaps the time first.
	public delegate void EasingFunc(CPath path, float time, float delay, AnimationCurve durationCurve, Action<float> onValue);

	public static class EasingTools
	{
		public static EasingFunc GetEasingFunc(EEasingType type)
		{
			Func<float, float> ease = type switch
			{
				EEasingType.InQuad => t => t * t,
				EEasingType.OutQuad => t => t * (2 - t),
				_ => t => t,
			};
			return (path, time, delay, durationCurve, onValue) =>
			{
				if (delay > 0)
					path.Wait(delay);
				path.Tween(time, t => onValue(ease(durationCurve != null ? durationCurve.Evaluate(t) : t)));
			};
		}
	}

	// Plays a blend from 0 to 1 on enable; subclasses apply each blended value.
	public abstract class AxAnimBlend : MonoBehaviourTool
	{
		[SerializeField] protected EEasingType easingType;
		[SerializeField] protected float time = 1f;
		[SerializeField] protected AnimationCurve durationCurve;
		[SerializeField] protected AnimationCurve blend = AnimationCurve.Linear(0f, 0f, 1f, 1f);
		[SerializeField] protected bool loop;
		[SerializeField] private bool _debugLog;

		protected AxAnimBlend()
		{
			AddEnable(Play);
		}

		public virtual void Play()
		{
			Path?.StopPath();
			EasingTools.GetEasingFunc(easingType).Invoke(Path, time, 0f, durationCurve, f => SetValuesWithLog(blend.Evaluate(f), f));
		}

		protected abstract void SetValues(float value);

		protected void SetValuesWithLog(float value, float f)
		{
			SetValues(value);
			if (_debugLog)
				Log.Debug($"{name} blend {f:F2} -> {value:F2}");
		}
	}
}
