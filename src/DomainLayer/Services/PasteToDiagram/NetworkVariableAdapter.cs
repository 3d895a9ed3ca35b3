/*
 * Adapter that ties a pasted network variable to the target's RS-485 device on the same slot.
 * Other variables pass through. A network variable whose unique id is already taken is first
 * replaced by its CloneWithNewId result. Its model's device info is then set to the matching
 * device, and the model is added to that device.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Owen.ExternalInterfaces.Interfaces;
using ProgramRelayFBD.DomainLayer.Interfaces;

namespace ProgramRelayFBD.DomainLayer.Services.PasteToDiagram
{
	internal sealed class NetworkVariableAdapter : VariableToProjectAdapter
	{
		private readonly INetworkDevicesInfo _networkDevices;

		public NetworkVariableAdapter(INetworkDevicesInfo networkDevices)
		{
			_networkDevices = networkDevices ?? throw new ArgumentNullException(nameof(networkDevices));
		}

		public override BaseVariableInfo AdaptVariable(BaseVariableInfo variable, IEnumerable<BaseVariableInfo> currentVariables)
		{
			var net = variable as NetworkVariableInfo;
			if (net == null)
				return variable;

			if (currentVariables.Any(v => v.UniqueId == net.UniqueId))
				net = (NetworkVariableInfo)net.CloneWithNewId();

			var slotNumber = net.VariableModel.DeviceModelInfo.GetSlotNumber();
			var deviceInfo = _networkDevices
				.GetDeviceOptions<IRs485DeviceInfo>()
				.First(m => m.GetSlotNumber() == slotNumber);

			net.VariableModel.DeviceModelInfo = deviceInfo;
			deviceInfo.AddVariableModel(net.VariableModel);
			return net;
		}
	}
}
