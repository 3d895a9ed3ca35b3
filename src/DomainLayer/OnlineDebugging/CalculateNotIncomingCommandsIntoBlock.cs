/*
 * Finds which commands do not fit into a command buffer of a given size by subtracting each
 * command's packed byte count in order.
 */
using System.Collections.Generic;
using System.Linq;
using Owen.Compiling.OnlineDebugging;

namespace ProgramRelayFBD.DomainLayer.OnlineDebugging
{
    public sealed class CalculateNotIncomingCommandsIntoBlock
    {
        private readonly int _commandBlockBufferSize;

        public CalculateNotIncomingCommandsIntoBlock(int commandBlockBufferSize)
        {
            _commandBlockBufferSize = commandBlockBufferSize;
        }

        public IEnumerable<IUserProgramCommand> Calculate(IEnumerable<IUserProgramCommand> commands)
        {
            var bufferSize = _commandBlockBufferSize;
            foreach (var command in commands)
            {
                var data = command.Pack()
                    .ToList();
                // The remaining size keeps falling after it goes negative, so once one command
                // overflows, every later one is reported too. For example, buffer 10 with sizes 4,
                // 4, 4, 1 reports the last two.
                if (bufferSize - data.Count < 0)
                    yield return command;
                bufferSize -= data.Count;
            }
        }
    }
}
