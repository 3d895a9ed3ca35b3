/*
 * Element that creates user program debug commands separately for its inputs and its outputs; both
 * calls take the same program snapshot, element specification, debug value repository and
 * synchronization context.
 */
using Owen.Compiling;
using Owen.Compiling.OnlineDebugging;
using Owen.ProgrammableRelay;
using System.Collections.Generic;

namespace ProgramRelayFBD.DomainLayer.OnlineDebugging
{
    public interface IDebuggingElement
    {
        IEnumerable<IUserProgramCommand> CreateInputDebugCommands(ProgramSnapshot programSnapshot, 
            IVisibleElementSpecification specification, DebugValueRepository debugValueRepository, ISynchronizationContext syncContext);

        IEnumerable<IUserProgramCommand> CreateOutputDebugCommands(ProgramSnapshot programSnapshot, 
            IVisibleElementSpecification specification, DebugValueRepository debugValueRepository, ISynchronizationContext syncContext);
    }
}
