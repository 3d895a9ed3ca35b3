// Stand-in for the online debugging library's commands to the device (AQteck.OnlineDebugOpenHost.Commands).
using Owen.General;

namespace AQteck.OnlineDebugOpenHost.Commands
{
    /// <summary>
    /// Codes of the debugging commands. A request is the code followed by its operands; the device answers with the code, a
    /// status byte (0, or a <see cref="DebugCommandStatus"/> plus one) and the data.
    /// </summary>
    internal enum DebugCommandCode : byte
    {
        Verify = 1,
        ReadDebugInfo = 2,
        StartDebugMode = 3,
        UpdateData = 4,
        ReadData = 5,
        WriteCommandBlock = 6
    }

    /// <summary>
    /// The device answered a command with another one.
    /// </summary>
    public class CommandNotAcceptedException : Exception
    {
        public CommandNotAcceptedException(string message)
            : base(message)
        {
        }
    }

    /// <summary>
    /// Checks the device's answer to a command and gives its data.
    /// </summary>
    public sealed class CommandResponceParser
    {
        /// <exception cref="CommandNotAcceptedException">The answer is for another command or too short.</exception>
        /// <exception cref="DebugCommandException">The device refused the command.</exception>
        public byte[] Parse(byte command, byte[] response)
        {
            if (response == null || response.Length < 2 || response[0] != command)
                throw new CommandNotAcceptedException($"The device did not accept command {command}.");
            if (response[1] != 0)
                throw new DebugCommandException((DebugCommandStatus)(response[1] - 1));
            return response.Skip(2).ToArray();
        }
    }

    /// <summary>
    /// What the device tells about its debugging.
    /// </summary>
    public sealed class DeviceDebugInfo
    {
        public DeviceDebugInfo(int commandBufferSize)
        {
            CommandBufferSize = commandBufferSize;
        }

        /// <summary>
        /// Bytes of commands the device takes in one block.
        /// </summary>
        public int CommandBufferSize { get; }
    }

    /// <summary>
    /// Sends one command and parses the answer; with an <see cref="IAttemptTimeoutProvider"/> a command that times out or
    /// fails to reach the device is sent again after each of its waits.
    /// </summary>
    public abstract class DebugCommand
    {
        private readonly IDebuggingTransport _transport;
        private readonly CommandResponceParser _parser;

        protected DebugCommand(IDebuggingTransport transport, CommandResponceParser parser)
        {
            _transport = transport ?? throw new ArgumentNullException(nameof(transport));
            _parser = parser ?? throw new ArgumentNullException(nameof(parser));
        }

        internal Task<byte[]> Send(DebugCommandCode code, IAttemptTimeoutProvider attempts, CancellationToken token)
        {
            return Send(code, Enumerable.Empty<byte>(), attempts, token);
        }

        /// <summary>Sends the code followed by its operands.</summary>
        internal async Task<byte[]> Send(DebugCommandCode code, IEnumerable<byte> operands, IAttemptTimeoutProvider attempts, CancellationToken token)
        {
            var request = new[] { (byte)code }.Concat(operands).ToArray();
            var waits = attempts?.GetTimeoutBetweenAttempts().ToList() ?? new List<int>();
            for (var attempt = 0; ; attempt++)
            {
                try
                {
                    var response = await _transport.SendData(request, token).ConfigureAwait(false);
                    return _parser.Parse((byte)code, response);
                }
                catch (Exception exception) when ((exception is TimeoutException || exception is IOException) && attempt < waits.Count)
                {
                    await Task.Delay(waits[attempt], token).ConfigureAwait(false);
                }
            }
        }
    }

    /// <summary>
    /// Asks for the hash of the program in the device: the CRC-32 of its code.
    /// </summary>
    public sealed class VerifyCommand : DebugCommand
    {
        public VerifyCommand(IDebuggingTransport transport, CommandResponceParser parser)
            : base(transport, parser)
        {
        }

        public async Task<uint> Execute(CancellationToken token)
        {
            var data = await Send(DebugCommandCode.Verify, null, token).ConfigureAwait(false);
            return BitConverter.ToUInt32(data, 0);
        }
    }

    public sealed class ReadDebugInfoCommand : DebugCommand
    {
        public ReadDebugInfoCommand(IDebuggingTransport transport, CommandResponceParser parser)
            : base(transport, parser)
        {
        }

        public async Task<DeviceDebugInfo> Execute(CancellationToken token)
        {
            var data = await Send(DebugCommandCode.ReadDebugInfo, null, token).ConfigureAwait(false);
            return new DeviceDebugInfo(BitConverter.ToUInt16(data, 0));
        }
    }

    /// <summary>
    /// Puts the device's program in debugging mode.
    /// </summary>
    public sealed class StartDebugModeCommand : DebugCommand
    {
        public StartDebugModeCommand(IDebuggingTransport transport, CommandResponceParser parser)
            : base(transport, parser)
        {
        }

        public Task Execute(CancellationToken token)
        {
            return Send(DebugCommandCode.StartDebugMode, null, token);
        }
    }

    /// <summary>
    /// Asks the device to collect the values of the current command block.
    /// </summary>
    public sealed class UpdateDataCommand : DebugCommand
    {
        public UpdateDataCommand(IDebuggingTransport transport, CommandResponceParser parser)
            : base(transport, parser)
        {
        }

        public Task Execute(IAttemptTimeoutProvider attempts, CancellationToken token)
        {
            return Send(DebugCommandCode.UpdateData, attempts, token);
        }
    }

    /// <summary>
    /// Reads the next piece of the collected values: the number of the command block they belong to, the bytes that remain
    /// after this piece and the piece.
    /// </summary>
    public sealed class ReadDataCommand : DebugCommand
    {
        public ReadDataCommand(IDebuggingTransport transport, CommandResponceParser parser)
            : base(transport, parser)
        {
        }

        public async Task<(byte CommandBlockNumber, int Address, byte[] Data)> Execute(IAttemptTimeoutProvider attempts, CancellationToken token)
        {
            var data = await Send(DebugCommandCode.ReadData, attempts, token).ConfigureAwait(false);
            return (data[0], BitConverter.ToInt32(data, 1), data.Skip(5).ToArray());
        }
    }

    /// <summary>
    /// Raised when the device has taken a whole command block.
    /// </summary>
    public sealed class CommandBlockWasWrited : DomainEvent
    {
    }

    /// <summary>
    /// Writes a command block to the device, fragment by fragment: each request carries the block's number, the fragment's
    /// offset in the block (two bytes, low first) and its bytes. A block whose bytes are those last written is not written
    /// again.
    /// </summary>
    public sealed class WriteUserProgramCommandBlock : DebugCommand
    {
        private readonly DeviceDebugInfo _debugInfo;
        private byte[]? _lastWritten;

        public WriteUserProgramCommandBlock(IDebuggingTransport transport, CommandResponceParser parser, DeviceDebugInfo debugInfo)
            : base(transport, parser)
        {
            _debugInfo = debugInfo ?? throw new ArgumentNullException(nameof(debugInfo));
        }

        public bool ShouldWriteCommandBlock(IUserProgramCommandBlock commandBlock)
        {
            return _lastWritten == null || !_lastWritten.SequenceEqual(Bytes(commandBlock));
        }

        public async Task Execute(IUserProgramCommandBlock commandBlock, byte commandBlockNumber, IAttemptTimeoutProvider attempts, CancellationToken token)
        {
            foreach (var fragment in commandBlock.Pack(_debugInfo.CommandBufferSize))
            {
                var operands = new[] { commandBlockNumber, (byte)fragment.Address, (byte)(fragment.Address >> 8) }.Concat(fragment.Data);
                await Send(DebugCommandCode.WriteCommandBlock, operands, attempts, token).ConfigureAwait(false);
            }
            _lastWritten = Bytes(commandBlock);
            DomainEvents.Raise(new CommandBlockWasWrited());
        }

        private byte[] Bytes(IUserProgramCommandBlock commandBlock)
        {
            return commandBlock.Pack(_debugInfo.CommandBufferSize).SelectMany(item => item.Data).ToArray();
        }
    }
}
