/*
 * Reacts to two device extension events: a module model being removed and a module slot changing.
 */
using ProgramRelayFBD.DomainLayer.ContainersVer2.Events;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2;

public interface IDeviceExtensionEventsHandler
{
	void ExtensionModuleRemovingEventHandler(
		DeviceExtensionModelRemovingEvent args);
	void ExtensionModuleSlotChangedEventHandler(
		DeviceExtensionSlotChangedEvent args);
}
