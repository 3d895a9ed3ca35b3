/*
 * Domain event linking a duplicated variable's Guid to the Guid of the variable it came from. Its
 * constructor is internal, so only this assembly can create it.
 */
using Owen.General;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2.Events;

/// <summary>
/// Событие, когда сетевая переменная продублирована
/// </summary>
public sealed class NetworkVariableDuplicatedEvent : DomainEvent
{
    internal NetworkVariableDuplicatedEvent(Guid duplicatedVariableId, Guid originalVariableUId)
    {
        DuplicatedVariableUId = duplicatedVariableId;
        OriginalVariableUId = originalVariableUId;
    }

    public Guid DuplicatedVariableUId { get; }
    public Guid OriginalVariableUId { get; }
}
