/*
 * Domain event that points at one field of one object, by Target and RuntimeFieldHandle, where
 * that field refers to the extension module with the given Guid.
 */
using Owen.General;
using System;

namespace ProgramRelayFBD.DomainLayer.Events;

public sealed class ReferenceToExtensionModuleDiscoveredEvent : DomainEvent
{
    public Guid ExtensionModuleUId { get; }

    public object Target { get; }
    public RuntimeFieldHandle FieldHandle { get; }

    public ReferenceToExtensionModuleDiscoveredEvent(Guid extensionModuleUId, 
                                                     object target, 
                                                     RuntimeFieldHandle fieldHandle)
    {
        ExtensionModuleUId = extensionModuleUId;

        // A default RuntimeFieldHandle identifies no field, so it is refused with
        // ArgumentNullException.
        if (fieldHandle == default )
            throw new ArgumentNullException(nameof(fieldHandle));

        Target = target;
        FieldHandle = fieldHandle;
    }
}
