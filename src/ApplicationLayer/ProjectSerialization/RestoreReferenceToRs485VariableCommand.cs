/*
 * Restores a deserialized reference to an RS-485 variable. It records the variable's unique id,
 * the field handle and the owning object from the discovery event. Execute fetches the variable
 * info from the repository and assigns it to that field by reflection. An id with no variable
 * throws InvalidOperationException, so no field is left half-set.
 */
using System;
using System.Reflection;
using Owen.ExternalInterfaces.Interfaces;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.DeviceInterfaces;
using ProgramRelayFBD.DomainLayer.Events;

namespace ProgramRelayFBD.ApplicationLayer.ProjectSerialization;

public sealed class RestoreReferenceToRs485VariableCommand
{
    private readonly Guid _variableModelUId;

    private readonly RuntimeFieldHandle _fieldHandle;

    private readonly object _target;

    /// <summary>
    /// The parameter order here is id, handle, target, which differs from the sibling restore
    /// commands.
    /// </summary>
    private RestoreReferenceToRs485VariableCommand(Guid variableModelUId, RuntimeFieldHandle fieldHandle, object target)
    {
        _variableModelUId = variableModelUId;
        _fieldHandle = fieldHandle;
        _target = target;
    }

    internal static RestoreReferenceToRs485VariableCommand FromEvent(ReferenceToRs485VariableDiscoveredEvent ev)
    {
        return new RestoreReferenceToRs485VariableCommand(ev.VariableModelUId, ev.FieldHandle, ev.Target);
    }

    public void Execute(IRs485VariableRepository rs485VariableRepo)
    {
        IRs485VariableInfo inputArg = rs485VariableRepo.GetByUniqueId(_variableModelUId) ?? throw new InvalidOperationException();
        FieldInfo field = FieldInfo.GetFieldFromHandle(_fieldHandle);
        field.SetValue(_target, inputArg);
    }
}
