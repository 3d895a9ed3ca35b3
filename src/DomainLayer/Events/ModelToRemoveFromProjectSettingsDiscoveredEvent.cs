/*
 * Assembly-internal domain event that names, by its runtime Type, a model kind to remove from the
 * project settings.
 */
using Owen.ExternalInterfaces;
using Owen.General;
using System;

namespace ProgramRelayFBD.DomainLayer.Events;

internal sealed class ModelToRemoveFromProjectSettingsDiscoveredEvent : DomainEvent
{
    public Type ModelType { get; }

    public ModelToRemoveFromProjectSettingsDiscoveredEvent(Type modelType)
    {
        ModelType = modelType;
    }
}
