/*
 * Restores a deserialized reference to an RS-485 device model. It works like the interface
 * command: the discovery event supplies the id, target object and field handle. Execute fetches
 * the device info by id and sets it into the target's field through reflection. A missing device
 * throws InvalidOperationException before any field is touched.
 */
using System;
using System.Reflection;
using AQteck.InterfaceRs485.Models;
using Owen.ExternalInterfaces.Interfaces;
using ProgramRelayFBD.DomainLayer.DeviceInterfaces;

namespace ProgramRelayFBD.ApplicationLayer.ProjectSerialization;

public sealed class RestoreReferenceToRs485DeviceCommand
{
    private readonly Guid _deviceModelInfoUId;

    private readonly object _target;

    private readonly RuntimeFieldHandle _fieldHandle;

    private RestoreReferenceToRs485DeviceCommand(Guid deviceModelInfoUId, object target, RuntimeFieldHandle fieldHandle)
    {
        _deviceModelInfoUId = deviceModelInfoUId;
        _target = target;
        _fieldHandle = fieldHandle;
    }

    internal static RestoreReferenceToRs485DeviceCommand FromEvent(ReferenceToRs485DeviceDiscoveredEvent ev)
    {
        return new RestoreReferenceToRs485DeviceCommand(ev.DeviceModelUId, ev.Target, ev.FieldHandle);
    }

    public void Execute(IRs485DeviceRepository deviceRepo)
    {
        IRs485DeviceInfo deviceInfo = deviceRepo.GetByUniqueId(_deviceModelInfoUId) ?? throw new InvalidOperationException();
        FieldInfo field = FieldInfo.GetFieldFromHandle(_fieldHandle);
        field.SetValue(_target, deviceInfo);
    }
}
