/*
 * Builds a CommandBlock that fits the device's command buffer. Build orders the commands with
 * stack commands first, sorted by instruction number and with Nop commands filling gaps wider than
 * the maximum instruction step. It then asks CalculateNotIncomingCommandsIntoBlock which commands
 * overflow the buffer, and while any do, it drops one reading command and tries again.
 * CalculateCommandBlockForReset works out which commands of a previous block no longer appear in a
 * new one.
 */
using Owen.Compiling.OnlineDebugging;
using System.Collections.Generic;
using System.Linq;

namespace ProgramRelayFBD.DomainLayer.OnlineDebugging
{
    public sealed class BuildCommandBlockService : IBuildCommandBlockService
    {
        private readonly int _maxInstructionNumber;

        public BuildCommandBlockService(int maxInstructionNumber)
        {
            _maxInstructionNumber = maxInstructionNumber;
        }

        public CommandBlock Build(IEnumerable<IUserProgramCommand> commands, CalculateNotIncomingCommandsIntoBlock calculateNotIncomingCommands)
        {
            var initialCommands = commands.ToList();
            Queue<ProgramStackReadingCommand> queue = null;
            while (true)
            {
                initialCommands = OrderByCommandCategory(initialCommands).ToList();
                var notIncomingCommands = calculateNotIncomingCommands.Calculate(initialCommands);
                if (!notIncomingCommands.Any())
                    break;
                // The drop queue is built once, from the first ordered list, and fixes the order
                // in which reading commands are dropped.
                if (queue == null)
                    queue = GetReadingCommandQueueForPushing(initialCommands);
                // If the block still overflows and no reading command is left to drop, the block
                // cannot be built.
                if (queue.Count == 0)
                    throw new WritingCommandWasNotAddedToBlockException();
                initialCommands.Remove(queue.Dequeue());
                // Nops are removed so that the next ordering pass regenerates them for the
                // remaining commands instead of keeping stale ones.
                initialCommands.RemoveAll(item => item is NopUserProgramCommand);
            }

            return new CommandBlock(initialCommands);
        }

        /// <summary>
        /// Keeps only the commands of the previous block whose pin shape matches no command of the
        /// new block.
        /// </summary>
        public CommandBlock CalculateCommandBlockForReset(CommandBlock previousCommandBlock, CommandBlock newCommandBlock)
        {
            return previousCommandBlock
                .SubtractByPinShape(newCommandBlock)
                .SubtractByPinShape(newCommandBlock.OfFixWritingCommands());
        }

        /// <summary>
        /// Reading commands whose instruction number has no fix-writing command come first in the
        /// queue. They are dropped before reading commands tied to a fixed value.
        /// </summary>
        private static Queue<ProgramStackReadingCommand> GetReadingCommandQueueForPushing(IEnumerable<IUserProgramCommand> commands)
        {
            var commandList = commands.ToList();
            var fixCommandInstructions = commandList
                .OfType<ProgramStackFixWritingCommand>()
                .Select(item => item.NextInstructionNumber)
                .ToList();
            var readingCommands = commandList
                .OfType<ProgramStackReadingCommand>()
                .ToList();
            var readingCommandsWithoutWritingFixCommand = readingCommands
                .Where(item => fixCommandInstructions.IndexOf(item.NextInstructionNumber) < 0)
                .ToList();
            return new Queue<ProgramStackReadingCommand>(readingCommandsWithoutWritingFixCommand
                .Concat(readingCommands.Except(readingCommandsWithoutWritingFixCommand)));
        }

        private IEnumerable<IUserProgramCommand> OrderByCommandCategory(IEnumerable<IUserProgramCommand> commands)
        {
            var commandList = commands.ToList();
            var stackCommands = commandList
                .OfType<IUserProgramStackCommand>()
                .ToList();
            foreach (var item in AdaptStackCommandsToDevice(stackCommands))
                yield return item;
            foreach (var item in commandList.Except(stackCommands))
                yield return item;
        }

        /// <summary>
        /// Example with a maximum step of 0x7FFF and a command at 70000, starting from 0. A Nop
        /// moves the count to 32767 and a second Nop to 65534. The remaining gap of 4466 fits, so
        /// the command follows.
        /// </summary>
        private IEnumerable<IUserProgramCommand> AdaptStackCommandsToDevice(IEnumerable<IUserProgramStackCommand> commands)
        {
            var currentInstruction = 0L;
            foreach (var command in commands.OrderBy(item => item.NextInstructionNumber))
            {
                while (command.NextInstructionNumber - currentInstruction > _maxInstructionNumber)
                {
                    // The Nop stands 0x7FFF instructions on, named by its low 15 bits as the
                    // commands pack them: (currentInstruction + 0x7FFF) & 0x7FFF, which is
                    // (currentInstruction - 1) & 0x7FFF. The count moves on by the whole 0x7FFF.
                    var diff = currentInstruction - 1 & 0x7FFF;
                    var nopCommandInstruction = (uint)diff;
                    yield return new NopUserProgramCommand(nopCommandInstruction);
                    currentInstruction += 0x7FFF;
                }

                currentInstruction = command.NextInstructionNumber;
                yield return command;
            }
        }
    }
}
