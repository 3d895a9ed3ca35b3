/*
 * Accepts a batch of user program commands to collect for online debugging.
 */
using Owen.Compiling.OnlineDebugging;
using System.Collections.Generic;

namespace ProgramRelayFBD.DomainLayer.OnlineDebugging
{
    public interface ICollectProgramCommand
    {
        void AddUserProgramCommands(IEnumerable<IUserProgramCommand> commands);
    }
}
