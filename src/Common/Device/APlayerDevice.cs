using System;
using org.ElvoMex.Core;

namespace SolreTec.Common.Device
{
	/// <summary>
	/// A player's input device. Button changes are dropped while device input is off; otherwise
	/// they mark the last player input and raise OnDeviceEvent(key, pressed, player index).
	/// </summary>
	public abstract class APlayerDevice
	{
		public int PlayerIndex { get; protected set; }
		public bool IsConnected { get; protected set; }

		protected void OnButtonChanged(ECustomInputCode key, bool pressed)
		{
			if (!GlobalModelFields.DeviceInputAvailable)
				return;
			Settings.Model.Set("LastPlayerInput", DateTime.UtcNow);
			Settings.Model.EventManager.Invoke("OnDeviceEvent", key, pressed, PlayerIndex);
		}
	}
}
