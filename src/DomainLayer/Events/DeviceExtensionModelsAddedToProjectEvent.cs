/*
 * Domain event listing added device extension models; its constructor copies them into an array
 * and is internal to this assembly.
 */
using Owen.General;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Model;

namespace ProgramRelayFBD.DomainLayer.Events;

public sealed class DeviceExtensionModelsAddedToProjectEvent : DomainEvent
{
    public DeviceExtensionModel[] DeviceExtensionModels { get; }

    internal DeviceExtensionModelsAddedToProjectEvent(IEnumerable<DeviceExtensionModel> deviceExtensionModels)
        => DeviceExtensionModels = deviceExtensionModels.ToArray();
}
