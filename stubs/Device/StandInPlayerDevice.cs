// Plain stand-in for the cabinet's player buttons (a device): pressed, released, plugged and
// unplugged by the host; keeps GlobalModel "PlayersDevices" and raises "OnPlayersDevicesChanged".
using System.Collections.Generic;
using System.Linq;
using org.ElvoMex.Core;
using SolreTec.Common.Device;

public class StandInPlayerDevice : APlayerDevice
{
	private StandInPlayerDevice(int index)
	{
		PlayerIndex = index;
	}

	public static StandInPlayerDevice Get(int index)
	{
		var devices = Settings.GlobalModel.Get("PlayersDevices", new List<APlayerDevice>());
		var device = devices.OfType<StandInPlayerDevice>().FirstOrDefault(x => x.PlayerIndex == index);
		if (device == null)
		{
			devices.Add(device = new StandInPlayerDevice(index));
			Settings.GlobalModel.Set("PlayersDevices", devices);
		}
		return device;
	}

	public void Press(ECustomInputCode key) => OnButtonChanged(key, true);
	public void Release(ECustomInputCode key) => OnButtonChanged(key, false);

	public void SetConnected(bool connected)
	{
		IsConnected = connected;
		Settings.GlobalModel.EventManager.Invoke("OnPlayersDevicesChanged");
	}
}
