/*
 * Returns network device options of the requested type.
 */
namespace ProgramRelayFBD.DomainLayer.Interfaces;

public interface INetworkDevicesInfo
{
	IEnumerable<T> GetDeviceOptions<T>();
}
