/*
 * Holds the user program commands exchanged with the device as one block; the command list never
 * changes after construction. The constructor works out where each reading command's value comes
 * from. Reading commands that follow a writing command on the same instructions take the written
 * value, and the others are laid out one after another in the data read back. Pack turns the
 * commands into address-tagged fragments to write, and UpdatePinShapeValues feeds read data
 * through those layouts. The subtract and filter methods return new blocks.
 */
using Owen.Compiling.OnlineDebugging;
using System.Collections.Generic;
using System;
using AQteck.OnlineDebugOpenHost;
using System.Linq;
using Owen.General;

namespace ProgramRelayFBD.DomainLayer.OnlineDebugging
{
    public sealed class CommandBlock : IUserProgramCommandBlock
    {
        public const int MaxInstructionNumber = 0x7FFF;
        private readonly List<IUserProgramCommand> _commands;
        private readonly StackReadingDataBlockParser _readingDataBlockParser;
        private readonly FindReadingCommandsFollowingWritingCommandWithSameInstructions _findReadingCommandsService;

        public CommandBlock(IEnumerable<IUserProgramCommand> commands)
        {
            _commands = commands.ToList();
            _findReadingCommandsService = new FindReadingCommandsFollowingWritingCommandWithSameInstructions();
            _readingDataBlockParser = new StackReadingDataBlockParser(InitializeDataBlockPointers(_commands, _findReadingCommandsService));
        }

        public static CommandBlock Empty { get; } = new CommandBlock(Enumerable.Empty<IUserProgramCommand>());

        public bool IsEmpty()
        {
            return _commands.Count == 0;
        }

        /// <summary>
        /// Returns a new block. AllowedOnlineDebugMode uses it after a write so that one-shot
        /// writes are not sent again.
        /// </summary>
        public CommandBlock RemoveAllSingleWritingCommands()
        {
            return new CommandBlock(_commands.Where(item => !(item is ProgramStackSingleWritingCommand)));
        }

        /// <summary>
        /// Reading commands that follow a writing command are left out, and commands sharing an
        /// instruction number collapse to the last one. For example, limit 8 and sizes 5, 5, 3 give
        /// a 5-byte fragment at address 0 and an 8-byte fragment at address 5.
        /// </summary>
        public IEnumerable<FragmentCommandBlock> Pack(int maxFragmentSize)
        {
            var readingCommandForWritingCommand = _findReadingCommandsService.Find(_commands.OfType<IUserProgramStackCommand>());
            var groups = _commands
                .Except(readingCommandForWritingCommand.Values.SelectMany(item => item))
                .GroupBy(item => item, StackCommandComparerByInstructionNumber.Instance);
            var currentAddress = 0;
            var bytes = new List<byte>();
            foreach (var commandData in groups.Select(item => item.Last().Pack().ToList()))
            {
                // A single command larger than the limit cannot be split, so the whole pack fails.
                if (commandData.Count > maxFragmentSize)
                    throw new System.InvalidOperationException(Properties.Resources.FragmentSizeIsTooBig);
                if (bytes.Count + commandData.Count > maxFragmentSize)
                {
                    // The address is the running byte offset of the fragment within the block,
                    // cast to ushort.
                    yield return new FragmentCommandBlock(bytes, (ushort)currentAddress);
                    currentAddress += bytes.Count;
                    bytes.Clear();
                }
                bytes.AddRange(commandData);
            }

            if (bytes.Count > 0)
                yield return new FragmentCommandBlock(bytes, (ushort)currentAddress);
        }

        public void UpdatePinShapeValues(IEnumerable<byte> data)
        {
            _readingDataBlockParser.UpdatePinShapes(data);
        }

        public void GoToAcceptedState()
        {
            foreach (var item in _commands)
                item.GoToAcceptedState();
        }

        public void ResetPinShapeValues()
        {
            foreach (var item in _commands.OfType<ProgramStackReadingCommand>())
                item.ResetPinShapeValue();
        }

        /// <summary>
        /// Keeps the commands that have no counterpart with the same pin shape in other. As a set
        /// operation, it also collapses repeats of equal commands.
        /// </summary>
        public CommandBlock SubtractByPinShape(CommandBlock other)
        {
            return new CommandBlock(_commands.Except(other._commands, StackCommandComparerByPinShape.Instance));
        }

        public CommandBlock OfFixWritingCommands()
        {
            return new CommandBlock(_commands.OfType<ProgramStackFixWritingCommand>());
        }

        /// <summary>
        /// Yields pointers lazily, so the InvalidOperationException for mismatched sizes surfaces
        /// only when the sequence is enumerated.
        /// </summary>
        private static IEnumerable<(IDataBlockPointer DataBlockPointer, ICollection<ProgramStackReadingCommand> ReadingCommands)>
            InitializeDataBlockPointers(IEnumerable<IUserProgramCommand> commands, FindReadingCommandsFollowingWritingCommandWithSameInstructions findReadingCommands)
        {
            var stackCommands = commands.OfType<IUserProgramStackCommand>().ToList();
            var readingCommands = findReadingCommands.Find(stackCommands);

            foreach (var (writingCommand, foundReadingCommands) in readingCommands)
            {
                yield return (new FixDataBlock(writingCommand.GetWritingValue().ToArray()), foundReadingCommands);
            }

            var remainingReadingCommands = stackCommands
                .OfType<ProgramStackReadingCommand>()
                .Except(readingCommands.Values.SelectMany(item => item))
                .GroupBy(item => item, StackCommandComparerByInstructionNumber.Instance);
            // Groups get consecutive offsets in read order; for example, sizes 4 and 2 give
            // offsets 0 and 4.
            var dataOffset = 0;
            foreach (var readingCommandGroup in remainingReadingCommands)
            {
                // The group key is its first command, and every command in the group must share
                // its DataSize.
                var dataSize = ((ProgramStackReadingCommand)readingCommandGroup.Key).DataSize;
                if (!AreCommandDataTypesSame(readingCommandGroup, dataSize))
                    throw new InvalidOperationException();
                yield return (new DataBlockPointer(dataOffset, dataSize), readingCommandGroup.ToList());
                dataOffset += dataSize;
            }
        }

        private static bool AreCommandDataTypesSame(IEnumerable<ProgramStackReadingCommand> commands, int dataSize) =>
            commands.All(item => item.DataSize == dataSize);
    }
}
