// Device stand-in (the relay is not rebuilt): the on-line debugging commands, carried by Modbus function 0x41.
namespace RelayDevice
{
    /// <summary>
    /// A request is a command code and its operands; the answer is the code, a status (0, or the refusal's number plus one)
    /// and the data. The device keeps the cells of its program's stack that debugging wrote, by instruction and cell, and
    /// runs the command block on them: a reading command takes cell 0 before its instruction, a writing command sets a
    /// cell (a single write once, a fixed one at every update).
    /// </summary>
    internal sealed class OnlineDebug
    {
        private const byte Verify = 1, ReadDebugInfo = 2, StartDebugMode = 3, UpdateData = 4, ReadData = 5, WriteCommandBlock = 6;
        private const byte Accepted = 0, NoProgram = 1, DebuggingDisabled = 2, NoDebugData = 3;
        private const byte NopMarker = 0xA0, SingleWriteMarker = 0xE0, FixedWriteMarker = 0xC0;

        private readonly Relay _relay;
        private readonly Dictionary<(int Instruction, int Cell), byte[]> _stack = new();
        private readonly List<byte> _commandBlock = new();
        private bool _debugMode;
        private byte _commandBlockNumber;
        private bool _singleWritesDone;
        private byte[] _data = Array.Empty<byte>();
        private byte _dataBlockNumber;
        private int _dataRead;

        public OnlineDebug(Relay relay)
        {
            _relay = relay;
        }

        /// <summary>Bytes of commands taken in one request, and of data given in one answer.</summary>
        public int BufferSize { get; set; } = 64;

        /// <summary>A new program leaves debugging and forgets the stack.</summary>
        public void Reset()
        {
            _debugMode = false;
            _stack.Clear();
            _commandBlock.Clear();
            _data = Array.Empty<byte>();
        }

        public byte[] Answer(byte[] request)
        {
            if (request.Length == 0)
                return request;
            var code = request[0];
            var operands = request.Skip(1).ToArray();
            var program = _relay.GetProgramCode();
            if (program == null && code != WriteCommandBlock)
                return Status(code, NoProgram);
            switch (code)
            {
                case Verify:
                    return Status(code, Accepted, BitConverter.GetBytes(Checksums.Crc32(program!)));
                case ReadDebugInfo:
                    return Status(code, Accepted, BitConverter.GetBytes((ushort)BufferSize));
                case StartDebugMode:
                    _debugMode = true;
                    return Status(code, Accepted);
                case WriteCommandBlock when _debugMode && operands.Length >= 3:
                    return WriteFragment(operands[0], operands[1] | operands[2] << 8, operands.Skip(3).ToArray());
                case UpdateData when _debugMode:
                    return RunCommandBlock() ? Status(code, Accepted) : Status(code, NoDebugData);
                case ReadData when _debugMode:
                    var piece = _data.Skip(_dataRead).Take(BufferSize).ToArray();
                    _dataRead += piece.Length;
                    return Status(code, Accepted, new[] { _dataBlockNumber }.Concat(BitConverter.GetBytes(_data.Length - _dataRead)).Concat(piece).ToArray());
                case WriteCommandBlock:
                case UpdateData:
                case ReadData:
                    return Status(code, DebuggingDisabled);
                default:
                    return Status(code, NoDebugData);
            }
        }

        /// <summary>A fragment at offset 0 starts the block with that number; the others fill it in.</summary>
        private byte[] WriteFragment(byte number, int offset, byte[] bytes)
        {
            if (offset == 0)
            {
                _commandBlock.Clear();
                _commandBlockNumber = number;
                _singleWritesDone = false;
            }
            else if (number != _commandBlockNumber || offset > _commandBlock.Count)
            {
                return Status(WriteCommandBlock, NoDebugData);
            }
            _commandBlock.RemoveRange(offset, _commandBlock.Count - offset);
            _commandBlock.AddRange(bytes);
            return Status(WriteCommandBlock, Accepted);
        }

        /// <summary>Runs the block: writes the cells, collects the read values; false when the block cannot be read.</summary>
        private bool RunCommandBlock()
        {
            var data = new List<byte>();
            var block = _commandBlock;
            for (var i = 0; i < block.Count;)
            {
                if (i + 2 > block.Count)
                    return false;
                var instruction = (block[i] | block[i + 1] << 8) >> 1;
                if ((block[i] & 1) != 0)
                {
                    data.AddRange(_stack.TryGetValue((instruction, 0), out var cell) ? cell : new byte[4]);
                    i += 2;
                    continue;
                }
                if (i + 3 > block.Count)
                    return false;
                var marker = block[i + 2];
                if (marker == NopMarker)
                {
                    i += 3;
                    continue;
                }
                if ((marker & 0xE0) != SingleWriteMarker && (marker & 0xE0) != FixedWriteMarker || i + 7 > block.Count)
                    return false;
                if ((marker & 0xE0) == FixedWriteMarker || !_singleWritesDone)
                    _stack[(instruction, marker & 0x1F)] = block.Skip(i + 3).Take(4).ToArray();
                i += 7;
            }
            _singleWritesDone = true;
            _data = data.ToArray();
            _dataBlockNumber = _commandBlockNumber;
            _dataRead = 0;
            return true;
        }

        private static byte[] Status(byte code, byte status, byte[]? data = null) =>
            new[] { code, status }.Concat(data ?? Array.Empty<byte>()).ToArray();
    }
}
