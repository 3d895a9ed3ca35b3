/*
 * Picks an unused extension slot on the device from the slot numbers already taken by the attached
 * modules.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Owen.ExternalInterfaces;
using Owen.ExternalInterfaces.Interfaces;
using Owen.General;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2
{
	public class FindFreeExtensionSlotService
	{
		private readonly DeviceDescription _deviceDescription;
		private readonly IEnumerable<IDeviceModuleModelInfo> _deviceExtentions;

		public FindFreeExtensionSlotService(DeviceDescription deviceDescription, IEnumerable<IDeviceModuleModelInfo> deviceExtentions)
		{
			_deviceDescription = deviceDescription;
			_deviceExtentions = deviceExtentions;
		}

		public uint GetFreeSlot()
		{
			var slotCount = _deviceDescription.ExtensionSlotCount;

			// The occupied slot numbers, the device's slot count and 0 go to GetFreeIndex. When it
			// reports no free index, an OverflowException is thrown with the slot count in its
			// message.
			if (_deviceExtentions.Select(item => item.SlotNumber).GetFreeIndex(out var foundedIndex, slotCount, 0u))
			{
				return foundedIndex;
			}

			throw new OverflowException(string.Format(Resources.SlotCountOverflow, slotCount));
		}
	}
}
