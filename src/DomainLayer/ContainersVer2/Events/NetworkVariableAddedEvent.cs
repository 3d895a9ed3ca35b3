/*
 * Domain event pairing a variable's Guid with its mapping parameter; both are stored as given and
 * exposed read-only.
 */
using ProgramRelayFBD.DomainLayer.ContainersVer2.Model;
using Owen.General;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2.Events;

public sealed class NetworkVariableAddedEvent : DomainEvent
{
    public NetworkVariableAddedEvent(Guid variableId, MappingParameter data)
    {
        VariableId = variableId;
        Parameter = data;
    }

    public Guid VariableId { get; }
    public MappingParameter Parameter { get; }
}
