/*
 * Finds the firmware for a device description by asking the internal repository first and the
 * device packet repository second.
 */
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.FirmwareAggregate;

namespace ProgramRelayFBD.ApplicationLayer
{
	using System;
	using Owen.ProgrammableRelay;
	using ProgramRelayFBD.Properties;

	public class GetFirmwareService : IGetFirmwareService
	{
		private readonly IFirmwareRepository _internalRepo;
		private readonly IFirmwareRepository _devicePacketRepo;

		public GetFirmwareService(IFirmwareRepository internalRepo, IFirmwareRepository devicePacketRepo)
		{
			_internalRepo = internalRepo;
			_devicePacketRepo = devicePacketRepo;
		}

		/// <summary>
		/// A non-null result from the internal store always wins; if both stores return null, an
		/// InvalidOperationException naming the device is thrown.
		/// </summary>
		public Firmware GetByDeviceDescription(DeviceDescription deviceDescription) 
			=> _internalRepo.LoadByDeviceDescription(deviceDescription)
				?? _devicePacketRepo.LoadByDeviceDescription(deviceDescription)
				?? throw new InvalidOperationException(string.Format(Resources.FirmwareNotFound, deviceDescription.Name));
	}
}
