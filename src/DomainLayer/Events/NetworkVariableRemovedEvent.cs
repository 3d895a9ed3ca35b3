/*
 * Domain event carrying only the Guid of the network variable that was removed.
 */
using Owen.General;

namespace ProgramRelayFBD.DomainLayer.Events;

public sealed class NetworkVariableRemovedEvent : DomainEvent
{
    public Guid VariableId { get; }

    public NetworkVariableRemovedEvent(Guid variableId)
        => VariableId = variableId;
}
