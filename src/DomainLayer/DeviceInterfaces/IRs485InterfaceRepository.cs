/*
 * Looks up RS485 interface info by its unique id.
 */
using Owen.ExternalInterfaces;

namespace ProgramRelayFBD.DomainLayer.DeviceInterfaces;

public interface IRs485InterfaceRepository
{
	IRs485InterfaceInfo GetByUniqueId(Guid interfaceUId);
}
