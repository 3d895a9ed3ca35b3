/*
 * Asynchronous domain event that hands the Generator in use to handlers when compilation starts.
 */
using Owen.General;
using Owen.ProgrammableRelay;

namespace ProgramRelayFBD.DomainLayer.Events;

public sealed class CompilationStartedEvent : DomainEventAsync
{
    public Generator LogicGenerator { get; }

    public CompilationStartedEvent(Generator logicGenerator)
    {
        LogicGenerator = logicGenerator;
    }
}
