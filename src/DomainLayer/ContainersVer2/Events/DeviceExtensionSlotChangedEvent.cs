/*
 * Domain event that carries one device module model for a slot change, stored without any check.
 */
using Owen.ExternalInterfaces.Interfaces;
using Owen.General;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2.Events;

public sealed class DeviceExtensionSlotChangedEvent : DomainEvent
{
    public DeviceExtensionSlotChangedEvent(IDeviceModuleModelInfo model)
    {
        DeviceExtensionModel = model;
    }

    public IDeviceModuleModelInfo DeviceExtensionModel { get; }
}
