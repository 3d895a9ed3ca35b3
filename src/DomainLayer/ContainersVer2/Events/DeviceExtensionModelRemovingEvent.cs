/*
 * Domain event that carries one device module model, stored as given; nothing here checks it for
 * null.
 */
using Owen.ExternalInterfaces.Interfaces;
using Owen.General;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2.Events;

public sealed class DeviceExtensionModelRemovingEvent : DomainEvent
{
    public DeviceExtensionModelRemovingEvent(IDeviceModuleModelInfo model)
    {
        DeviceExtensionModuleModel = model;
    }

    public IDeviceModuleModelInfo DeviceExtensionModuleModel { get; }
}
