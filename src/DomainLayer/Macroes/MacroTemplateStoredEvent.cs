/*
 * An asynchronous domain event that carries a macro's unique id.
 */
using System;
using Owen.General;
using ProgramRelayFBD.Macroes;

namespace ProgramRelayFBD.DomainLayer.Macroes;

public sealed class MacroTemplateStoredEvent : DomainEventAsync
{
    public Guid MacroUId { get; }

    public MacroTemplateStoredEvent(Guid macroUId) => MacroUId = macroUId;
}
