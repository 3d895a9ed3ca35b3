/*
 * Looks up RS485 device info by its unique id.
 */
using Owen.ExternalInterfaces.Interfaces;

namespace ProgramRelayFBD.DomainLayer.DeviceInterfaces;

public interface IRs485DeviceRepository
{
	IRs485DeviceInfo GetByUniqueId(Guid deviceUId);
}
