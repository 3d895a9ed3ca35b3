/*
 * Assembly-internal domain event carrying a model found to need adding to the project settings.
 */
using Owen.ExternalInterfaces;
using Owen.General;

namespace ProgramRelayFBD.DomainLayer.Events;

internal sealed class ModelForAddToProjectSettingsDiscoveredEvent : DomainEvent
{
    public IModelInfo Model { get; }

    public ModelForAddToProjectSettingsDiscoveredEvent(IModelInfo model)
    {
        Model = model;
    }
}
