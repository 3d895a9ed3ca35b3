/*
 * Restores a deserialized reference to an RS-485 interface model. It captures the interface's
 * unique id, the owning object and a field handle from the discovery event. Execute then resolves
 * the interface from the repository and assigns it to the field by reflection. An unknown id
 * throws InvalidOperationException and leaves the field unchanged.
 */
using System;
using System.Reflection;
using AQteck.InterfaceRs485.Models;
using Owen.ExternalInterfaces;
using ProgramRelayFBD.DomainLayer.DeviceInterfaces;

namespace ProgramRelayFBD.ApplicationLayer.ProjectSerialization;

public sealed class RestoreReferenceToInterfaceCommand
{
    private readonly Guid _interfaceModelInfoUId;

    private readonly object _target;

    private readonly RuntimeFieldHandle _fieldHandle;

    private RestoreReferenceToInterfaceCommand(Guid interfaceModelInfoUId, object target, RuntimeFieldHandle fieldHandle)
    {
        _interfaceModelInfoUId = interfaceModelInfoUId;
        _target = target;
        _fieldHandle = fieldHandle;
    }

    internal static RestoreReferenceToInterfaceCommand FromEvent(ReferenceToInterfaceDiscoveredEvent ev)
    {
        return new RestoreReferenceToInterfaceCommand(ev.InterfaceModelUId, ev.Target, ev.FieldHandle);
    }

    public void Execute(IRs485InterfaceRepository interfaceepo)
    {
        IRs485InterfaceInfo interfaceMode = interfaceepo.GetByUniqueId(_interfaceModelInfoUId) ?? throw new InvalidOperationException();
        FieldInfo field = FieldInfo.GetFieldFromHandle(_fieldHandle);
        field.SetValue(_target, interfaceMode);
    }
}
