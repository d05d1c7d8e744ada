/*
 * Base for components that follow the model's vertical-orientation flag. At start it applies the
 * current value, then handles change events, and it calls OnSetVertical or OnSetHorizontal only
 * when the flag actually changes.
 */
using org.ElvoMex.Core;

namespace SolreTec.Orientation
{
	public class AGameOrientationObject : Binder
	{
		protected bool IsVertical { get; private set; }
		
		protected override void BindOnStart()
		{
			base.BindOnStart();
			AutoBind<bool>("OnIsVerticalOrientationChanged", OnGameOrientationChanged);
			// force lets this first call run even though IsVertical starts false. With a stored
			// false, the equality check alone would skip OnSetHorizontal.
			SetGameOrientation(Model.Get<bool>("IsVerticalOrientation", false), true);
		}

		private void OnGameOrientationChanged(bool isVertical)
		{
		    SetGameOrientation(isVertical, false);
		}

		private void SetGameOrientation(bool isVertical, bool force)
		{
			if (!force && isVertical == IsVertical) return;
			
			IsVertical = isVertical;
			if (isVertical)
				OnSetVertical();
			else
				OnSetHorizontal();
		}

		protected virtual void OnSetHorizontal()
		{ }

		protected virtual void OnSetVertical()
		{ }
	}
}
