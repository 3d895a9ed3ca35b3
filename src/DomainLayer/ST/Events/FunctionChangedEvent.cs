/*
 * Domain event carrying the changed function's Guid and, optionally, its new name; IsNameChanged
 * is true exactly when a non-null newName was passed.
 */
namespace ProgramRelayFBD.DomainLayer.ST.Events;

using System;

using Owen.General;

public sealed class FunctionChangedEvent : DomainEvent
{
    public Guid FunctionId { get; }

    public bool IsNameChanged { get; }

    public string? NewName { get; }

    internal FunctionChangedEvent(Guid functionId, string? newName = null)
    {
        FunctionId = functionId;
        IsNameChanged = newName is not null;
        NewName = newName;
    }
}
