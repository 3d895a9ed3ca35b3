/*
 * Extends IUserProgramStackCommand with the byte sequence of the value to write.
 */
using Owen.Compiling.OnlineDebugging;
using System.Collections.Generic;

namespace ProgramRelayFBD.DomainLayer.OnlineDebugging
{
    public interface IUserProgramStackWritingCommand : IUserProgramStackCommand
    {
        IEnumerable<byte> GetWritingValue();
    }
}
