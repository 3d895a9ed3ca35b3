/*
 * Restores a deserialized reference to a program variable and records the back-reference on that
 * variable. Two factories accept the same-named discovery event from either the RS-485 or the
 * extension-module model namespace. Both carry the variable id, field handle, target and reference
 * descriptor. Execute resolves the variable through the variable manager, sets it into the
 * target's field by reflection, then adds the descriptor to the variable's reference list.
 */
using System;
using System.Reflection;
using AQteck.InterfaceRs485.Models;
using Owen.ExternalInterfaces.Interfaces;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.Events;

namespace ProgramRelayFBD.ApplicationLayer.ProjectSerialization;

public sealed class RestoreReferenceToVariableCommand
{
    private readonly Guid _variableUId;

    private readonly RuntimeFieldHandle _fieldHandle;

    private readonly object _target;

    /// <summary>
    /// This descriptor is what the resolved variable records as one of its references.
    /// </summary>
    private readonly BaseReferenceToVariableDescriptor _referenceToVariable;

    private RestoreReferenceToVariableCommand(Guid variableUId, RuntimeFieldHandle fieldHandle, object target, BaseReferenceToVariableDescriptor referenceToVariable)
    {
        _variableUId = variableUId;
        _fieldHandle = fieldHandle;
        _target = target;
        _referenceToVariable = referenceToVariable;
    }

    internal static RestoreReferenceToVariableCommand FromRs485(AQteck.InterfaceRs485.Models.ReferenceToVariableDiscoveredEvent ev)
    {
        return new RestoreReferenceToVariableCommand(ev.VariableUId, ev.FieldHandle, ev.Target, ev.ReferenceToVariable);
    }

    internal static RestoreReferenceToVariableCommand FromExtensionModules(AQteck.DeviceModules.Models.ReferenceToVariableDiscoveredEvent ev)
    {
        return new RestoreReferenceToVariableCommand(ev.VariableUId, ev.FieldHandle, ev.Target, ev.ReferenceToVariable);
    }

    public void Execute(IVariableManager variableManager)
    {
        // An unknown variable id throws InvalidOperationException before the field or the
        // reference list changes.
        IVariableDescriptor input = variableManager.GetVariableDescriptor(_variableUId) ?? throw new InvalidOperationException();
        FieldInfo field = FieldInfo.GetFieldFromHandle(_fieldHandle);
        field.SetValue(_target, input);
        // The back-reference is added only after the field assignment succeeded.
        input.AddVariableReference(_referenceToVariable);
    }
}
