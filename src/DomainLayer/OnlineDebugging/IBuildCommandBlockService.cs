/*
 * Builds a CommandBlock from user program commands, given a CalculateNotIncomingCommandsIntoBlock
 * delegate.
 */
using Owen.Compiling.OnlineDebugging;
using System.Collections.Generic;

namespace ProgramRelayFBD.DomainLayer.OnlineDebugging
{
    public interface IBuildCommandBlockService
    {
        CommandBlock Build(IEnumerable<IUserProgramCommand> commands, CalculateNotIncomingCommandsIntoBlock calculateNotIncomingCommands);
    }

}
