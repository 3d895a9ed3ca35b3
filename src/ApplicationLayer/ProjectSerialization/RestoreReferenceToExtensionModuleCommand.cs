/*
 * Deferred command that restores a reference to an extension module after deserialization. It
 * keeps the module's unique id, the object holding the reference and a handle to the field, all
 * taken from a discovered-reference event. Execute looks the module up in the repository and
 * writes it into that field through reflection. It throws InvalidOperationException when no module
 * has the id.
 */
using System;
using System.Reflection;
using Owen.ExternalInterfaces.Interfaces;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.Events;

namespace ProgramRelayFBD.ApplicationLayer.ProjectSerialization;

public sealed class RestoreReferenceToExtensionModuleCommand
{
    private readonly Guid _extensionModuleUId;

    private readonly object _target;

    /// <summary>
    /// A field handle is stored, and it is resolved to FieldInfo only when Execute runs.
    /// </summary>
    private readonly RuntimeFieldHandle _fieldHandle;

    private RestoreReferenceToExtensionModuleCommand(Guid extensionModuleUId, object target, RuntimeFieldHandle fieldHandle)
    {
        _extensionModuleUId = extensionModuleUId;
        _target = target;
        _fieldHandle = fieldHandle;
    }

    internal static RestoreReferenceToExtensionModuleCommand FromEvent(ReferenceToExtensionModuleDiscoveredEvent ev)
    {
        return new RestoreReferenceToExtensionModuleCommand(ev.ExtensionModuleUId, ev.Target, ev.FieldHandle);
    }

    public void Execute(IExtensionModuleRepository extensionModuleRepo)
    {
        IDeviceModuleModelInfo extensionModuleInfo = extensionModuleRepo.LoadByUniqueId(_extensionModuleUId) ?? throw new InvalidOperationException();
        FieldInfo field = FieldInfo.GetFieldFromHandle(_fieldHandle);
        field.SetValue(_target, extensionModuleInfo);
    }
}
