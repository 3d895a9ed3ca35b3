/*
 * Domain event bundling the StFunctionElement being built, its ProgramCode and an
 * ISynchronizationContext, so handlers receive all three together. The constructor is internal, so
 * only this assembly raises it.
 */
using Owen.Compiling;
using Owen.General;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;

namespace ProgramRelayFBD.DomainLayer.Events;

public sealed class StFunctionBuildingStartedEvent : DomainEvent
{
    public StFunctionElement Element { get; }
    public ProgramCode Program { get; }
    public ISynchronizationContext Context { get; }
    
    internal StFunctionBuildingStartedEvent(StFunctionElement element,
                                            ProgramCode program,
                                            ISynchronizationContext context)
    {
        Element = element;
        Program = program;
        Context = context;
    }
}
