/*
 * Assembly-internal domain event that carries only the ParameterLocation identifying which
 * variable-linked parameter changed.
 */
using Owen.General;
using Owen.ProgrammableRelay.ContainersVer2;

namespace ProgramRelayFBD.DomainLayer.Events;

internal sealed class LinkedWithVariableParameterChangedEvent : DomainEvent
{
    public ParameterLocation ParameterLocation { get; }

    public LinkedWithVariableParameterChangedEvent(ParameterLocation parameterLocation)
    {
        ParameterLocation = parameterLocation;
    }
}
