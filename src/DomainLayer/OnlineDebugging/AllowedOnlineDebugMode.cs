/*
 * Drives an online debugging session with a device over an IDebuggingTransport. Callers collect
 * user program commands, turn them into a CommandBlock with BuildCurrentCommandBlock and install
 * it with SetCurrentCommandBlock. Each SynchronizeCurrentCommandBlockWithDevice call then writes
 * the block when needed, asks the device to refresh its data, reads the data back in pieces and
 * pushes it into the block's pin shapes. The current block and the block awaiting reset are
 * swapped with Interlocked, so they can be replaced while a sync runs. A block number reported by
 * the device that differs from the locally tracked one is retried a few times, then turned into an
 * OnlineDebuggingException.
 */
using System.Collections.Generic;

using System.Threading;
using System.Threading.Tasks;
using AQteck.OnlineDebugOpenHost;
using AQteck.OnlineDebugOpenHost.Commands;
using Owen.Compiling;
using Owen.Compiling.OnlineDebugging;
using Owen.General;

namespace ProgramRelayFBD.DomainLayer.OnlineDebugging
{
    public sealed class AllowedOnlineDebugMode : ICollectProgramCommand
    {
        private readonly CommandBlockNumberGenerator _commandBlockNumberGenerator;
        private readonly WriteUserProgramCommandBlock _writeCommandBlock;
        private readonly UpdateDataCommand _updateDataCommand;
        private readonly ReadDataCommand _readDataCommand;
        private readonly IDebuggingTransport _transportProtocol;
        private readonly CalculateNotIncomingCommandsIntoBlock _calculateNotIncomingCommands;
        private readonly IAttemptTimeoutProvider _attemptTimeoutProvider;
        /// <summary>
        /// Counts consecutive block-number mismatches in TryReadDataFromCommandBlock and is reset
        /// after every successful read.
        /// </summary>
        private readonly AttemptCounter _wrongCommandBlockNumber;
        /// <summary>
        /// The block exchanged with the device on each sync. While it is Empty, only the supporting
        /// update command is sent.
        /// </summary>
        private CommandBlock _currentCommandBlock;
        /// <summary>
        /// A block whose reading commands get their pin shape values reset after the next non-empty
        /// sync. It is taken and cleared in one step, so each block is reset once.
        /// </summary>
        private CommandBlock _commandBlockForReset;
        private readonly List<IUserProgramCommand> _onlineDebuggingCommands;

        public AllowedOnlineDebugMode(
            IDebuggingTransport transportProtocol,
            DeviceDebugInfo debugInfo,
            IAttemptTimeoutProvider attemptTimeoutProvider)
        {
            _transportProtocol = transportProtocol ?? throw new System.ArgumentNullException(nameof(transportProtocol));
            _attemptTimeoutProvider = attemptTimeoutProvider ?? throw new System.ArgumentNullException(nameof(attemptTimeoutProvider));
            _calculateNotIncomingCommands = new CalculateNotIncomingCommandsIntoBlock(debugInfo.CommandBufferSize);
            _commandBlockNumberGenerator = new CommandBlockNumberGenerator();
            var commandResponceParser = new CommandResponceParser();
            _writeCommandBlock = new WriteUserProgramCommandBlock(transportProtocol, commandResponceParser, debugInfo);
            _updateDataCommand = new UpdateDataCommand(transportProtocol, commandResponceParser);
            _readDataCommand = new ReadDataCommand(transportProtocol, commandResponceParser);
            // With a limit of 5, TryIncrement succeeds four times, so a read is retried at most
            // four times after mismatches before it fails.
            _wrongCommandBlockNumber = new AttemptCounter(5);
            _currentCommandBlock = CommandBlock.Empty;
            _commandBlockForReset = CommandBlock.Empty;
            _onlineDebuggingCommands = new List<IUserProgramCommand>();
        }

        public void StartProgram()
        {
            _transportProtocol.OpenConnection();
        }

        public void StopProgram()
        {
            _transportProtocol.CloseConnection();
        }

        /// <summary>
        /// Opens the connection only for the start command and closes it in finally, even when the
        /// command fails or is cancelled.
        /// </summary>
        public async Task StartDebugMode(CancellationToken token)
        {
            try
            {
                _transportProtocol.OpenConnection();
                await new StartDebugModeCommand(_transportProtocol, new CommandResponceParser())
                    .Execute(token)
                    .WithAggregatedExceptions();
            }
            finally
            {
                _transportProtocol.CloseConnection();
            }
        }

        /// <summary>
        /// Disposes the transport only if it implements IDisposable; otherwise does nothing.
        /// </summary>
        public void ExitFromDebugMode()
        {
            (_transportProtocol as System.IDisposable)?.Dispose();
        }

        /// <summary>
        /// Works on a snapshot of the current block, so a block installed meanwhile by
        /// SetCurrentCommandBlock is not mixed into this exchange.
        /// </summary>
        public async Task SynchronizeCurrentCommandBlockWithDevice(CancellationToken token)
        {
            var localCommand = _currentCommandBlock;
            Interlocked.Exchange(ref localCommand, _currentCommandBlock);
            if (localCommand.IsEmpty())
            {
                await SendSupportingExchangeCommand(token)
                    .WithAggregatedExceptions();
                return;
            }

            // The handler is registered only for the duration of the read; leaving the using block
            // unregisters it.
            using (DomainEvents.RegisterHandler<CommandBlockWasWrited>(@event =>
            {
                // Once the block has been written, single-writing commands are stripped so they
                // are not sent again. This happens only if the current block is still the
                // snapshot; a newer block set concurrently is left untouched.
                Interlocked.CompareExchange(ref _currentCommandBlock, localCommand.RemoveAllSingleWritingCommands(), localCommand);
            }))
            {
                var data = await TryReadDataFromCommandBlock(localCommand, token).WithAggregatedExceptions();
                // Checked before commands are marked accepted, because the read loop can end on
                // cancellation and return incomplete data.
                token.ThrowIfCancellationRequested();
                localCommand.GoToAcceptedState();
                localCommand.UpdatePinShapeValues(data);
            }

            // Exchange with Empty takes the pending reset block and clears it atomically.
            var commandBlock = Interlocked.Exchange(ref _commandBlockForReset, CommandBlock.Empty);
            if (!commandBlock.IsEmpty())
                commandBlock.ResetPinShapeValues();
        }

        public void AddUserProgramCommands(IEnumerable<IUserProgramCommand> commands)
        {
            _onlineDebuggingCommands.AddRange(commands);
        }

        public void ClearDebugCommands()
        {
            _onlineDebuggingCommands.Clear();
        }

        /// <summary>
        /// Only builds the block and does not install it, so the caller must pass the result to
        /// SetCurrentCommandBlock.
        /// </summary>
        public CommandBlock BuildCurrentCommandBlock(IBuildCommandBlockService buildCommandBlockService)
        {
            return buildCommandBlockService.Build(_onlineDebuggingCommands, _calculateNotIncomingCommands);
        }

        public CommandBlock GetCurrentCommandBlock()
        {
            return _currentCommandBlock;
        }

        public void SetCurrentCommandBlock(CommandBlock commandBlock)
        {
            Interlocked.Exchange(ref _currentCommandBlock, commandBlock);
        }

        public void SetCommandBlockForReset(CommandBlock commandBlock)
        {
            Interlocked.Exchange(ref _commandBlockForReset, commandBlock);
        }

        /// <summary>
        /// Retries the whole write, update and read sequence on CommandBlockNumberException. Any
        /// other failure rethrows the original AggregateException.
        /// </summary>
        private async Task<byte[]> TryReadDataFromCommandBlock(CommandBlock commandBlock, CancellationToken token)
        {
            while (!token.IsCancellationRequested)
            {
                try
                {
                    var data = await ReadDataFromCommandBlock(
                            commandBlock,
                            _attemptTimeoutProvider,
                            token)
                        .WithAggregatedExceptions();
                    // A successful read resets the mismatch count, so the limit applies only to
                    // consecutive mismatches.
                    _wrongCommandBlockNumber.Reset();
                    return data;
                }
                catch (System.AggregateException exception)
                {
                    var innerException = exception.Flatten().GetBaseInnerException();
                    switch (innerException)
                    {
                        case CommandBlockNumberException _:
                            // When the counter refuses, the mismatch is wrapped in
                            // OnlineDebuggingException with a localized message.
                            if (_wrongCommandBlockNumber.TryIncrement())
                                continue;
                            throw new OnlineDebuggingException(
                                Properties.Resources.OnlineDebug_SomethingWentWrong,
                                innerException);
                        default:
                            throw;
                    }
                }
            }
            // Reached only when cancellation was requested before an attempt started.
            throw new System.OperationCanceledException();
        }

        private async Task<byte[]> ReadDataFromCommandBlock(
            CommandBlock commandBlock,
            IAttemptTimeoutProvider attemptTimeoutProvider,
            CancellationToken cancellationToken = default)
        {
            if (_writeCommandBlock.ShouldWriteCommandBlock(commandBlock))
            {
                await _writeCommandBlock
                    .Execute(
                        commandBlock,
                        (byte)(_commandBlockNumberGenerator.CurrentNumber + 1),
                        attemptTimeoutProvider,
                        cancellationToken)
                    .WithAggregatedExceptions();
                _commandBlockNumberGenerator.Increment();
            }

            // Asks the device to refresh its data before reading, whether or not a block was
            // written.
            await _updateDataCommand
                .Execute(attemptTimeoutProvider, cancellationToken)
                .WithAggregatedExceptions();

            var dataUnit = new WhollyDataUnitBuilder();
            while (!cancellationToken.IsCancellationRequested)
            {
                var (commandBlockNumber, address, data) = await _readDataCommand
                    .Execute(attemptTimeoutProvider, cancellationToken)
                    .WithAggregatedExceptions();
                // Each piece carries the device's block number. A number other than the last one
                // written makes TryReadDataFromCommandBlock count a mismatch and retry.
                if (commandBlockNumber != _commandBlockNumberGenerator.CurrentNumber)
                    throw new CommandBlockNumberException();

                // An empty piece ends the read without being added.
                if (data.Length == 0)
                    break;

                dataUnit.AddBlock(address, data);

                // A piece at address 0 is added to the result and then ends the read.
                if (address == 0)
                    break;
            }

            return dataUnit.GetResult();
        }

        /// <summary>
        /// Keeps the exchange going when no block is set. The caller applies
        /// WithAggregatedExceptions.
        /// </summary>
        private Task SendSupportingExchangeCommand(CancellationToken token)
        {
            return _updateDataCommand
                .Execute(_attemptTimeoutProvider, token);
        }
    }
}
