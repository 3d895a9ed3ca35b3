/*
 * Builds the commands that online debugging packs into bytes and interprets the data that comes
 * back. OnlineDebuggingCompilerState asks each element for input and output debug commands around
 * its build and batches view updates posted during the build. Each command's Pack writes the
 * instruction number shifted left by one bit: reading commands set the low bit, and writing
 * commands clear it and add a mode byte and the value bytes. Comparers and
 * FindReadingCommandsFollowingWritingCommandWithSameInstructions group commands by instruction
 * number, category or pin shape. Received bytes go through WhollyDataUnitBuilder, which
 * reassembles blocks by offset, and StackReadingDataBlockParser, which gives them to reading
 * commands that update their pin shapes.
 */
namespace ProgramRelayFBD.DomainLayer.OnlineDebugging
{
    public sealed class FindReadingCommandsFollowingWritingCommandWithSameInstructions
    {
        /// <summary>
        /// Scans in order and, for each writing command, collects the reading commands directly
        /// after it that share its NextInstructionNumber; the run ends at the first other command
        /// or differing number. Writers with no such run are left out. Example: W(7), R(7), R(7),
        /// R(9), W(9) maps W(7) to two readers, while W(9) has nothing after it and is omitted. If
        /// the same writer instance is followed by readers twice, Dictionary.Add throws.
        /// </summary>
        public System.Collections.Generic.IDictionary<IUserProgramStackWritingCommand, System.Collections.Generic.List<ProgramStackReadingCommand>> Find(System.Collections.Generic.IEnumerable<Owen.Compiling.OnlineDebugging.IUserProgramStackCommand> commands)
        {
            System.Collections.Generic.Dictionary<IUserProgramStackWritingCommand, System.Collections.Generic.List<ProgramStackReadingCommand>> dictionary = new System.Collections.Generic.Dictionary<IUserProgramStackWritingCommand, System.Collections.Generic.List<ProgramStackReadingCommand>>();
            // Materialized so FindIndex and Skip can work by position and the input is enumerated
            // only once.
            var list = System.Linq.Enumerable.ToList(commands);
            int index = -1;
            // The search resumes one past the last index handled. When a run was found, index
            // already points at its last reading command, so those readers are never examined
            // again.
            while ((index = list.FindIndex(index + 1, (Owen.Compiling.OnlineDebugging.IUserProgramStackCommand item) => item is IUserProgramStackWritingCommand)) >= 0)
            {
                IUserProgramStackWritingCommand fixCommand = (IUserProgramStackWritingCommand)list[index];
                // The Cast cannot fail because TakeWhile admits only ProgramStackReadingCommand
                // items.
                System.Collections.Generic.List<ProgramStackReadingCommand> readingCommands = System.Linq.Enumerable.ToList(System.Linq.Enumerable.Cast<ProgramStackReadingCommand>(System.Linq.Enumerable.TakeWhile(System.Linq.Enumerable.Skip(list, index + 1), (Owen.Compiling.OnlineDebugging.IUserProgramStackCommand item) => item is ProgramStackReadingCommand && item.NextInstructionNumber == fixCommand.NextInstructionNumber)));
                if (readingCommands.Count > 0)
                {
                    dictionary.Add(fixCommand, readingCommands);
                    // Skips over the collected readers. Example: a writer at 3 with readers at 4
                    // and 5 moves index to 5, and the next search starts at 6.
                    index += readingCommands.Count;
                }
            }
            return dictionary;
        }
    }
    /// <summary>
    /// Ignores the data passed to GetData and returns the array given to the constructor, that same
    /// instance rather than a copy.
    /// </summary>
    public sealed class FixDataBlock : IDataBlockPointer
    {
        private readonly byte[] _fixedData;
        public FixDataBlock(byte[] fixedData)
        {
            _fixedData = fixedData;
        }

        public System.Collections.Generic.IEnumerable<byte> GetData(System.Collections.Generic.IEnumerable<byte> data)
        {
            return _fixedData;
        }
    }
    /// <summary>
    /// Holds the last string stored for each variable type; a later Store for the same type
    /// overwrites it, and Load returns null for a type never stored.
    /// </summary>
    public sealed class LastEnteredValueRepository
    {
        private readonly System.Collections.Generic.Dictionary<Owen.ProgrammableRelay.VariableType, string> _values;
        public LastEnteredValueRepository()
        {
            _values = new System.Collections.Generic.Dictionary<Owen.ProgrammableRelay.VariableType, string>();
        }

        public void Store(Owen.ProgrammableRelay.VariableType variableType, string value)
        {
            _values[variableType] = value;
        }

        public string Load(Owen.ProgrammableRelay.VariableType variableType)
        {
            if (!_values.TryGetValue(variableType, out var value))
            {
                return null;
            }
            return value;
        }
    }
    public sealed class NopUserProgramCommand : Owen.Compiling.OnlineDebugging.IUserProgramCommand
    {
        internal const byte CommandCode = 160;
        private readonly uint _instructionNumber;
        /// <summary>
        /// Numbers above CommandBlock.MaxInstructionNumber throw ArgumentException; the parameter
        /// is unsigned, so no lower bound is checked.
        /// </summary>
        public NopUserProgramCommand(uint instructionNumber)
        {
            if (instructionNumber > CommandBlock.MaxInstructionNumber)
            {
                throw new System.ArgumentException(ProgramRelayFBD.Properties.Resources.WrongNopCommandSequenceNumber);
            }
            _instructionNumber = instructionNumber;
        }

        /// <summary>
        /// Yields three bytes: the instruction number shifted left one bit with the low bit
        /// cleared, as a 16-bit word in BitConverter byte order, then CommandCode. Example on a
        /// little-endian machine: instruction 5 becomes 10, giving 0x0A, 0x00, 160. Bits pushed
        /// past bit 15 are dropped by the ushort cast.
        /// </summary>
        public System.Collections.Generic.IEnumerable<byte> Pack()
        {
            byte[] firstWord = System.BitConverter.GetBytes((ushort)((_instructionNumber << 1) & 0xFFFEu));
            yield return firstWord[0];
            yield return firstWord[1];
            yield return CommandCode;
        }

        public void GoToAcceptedState()
        {
        }

        public override string ToString()
        {
            return $"{"NopUserProgramCommand"} [Instruction={_instructionNumber}]";
        }
    }
    /// <summary>
    /// Compiler state for an online-debugging build: it surrounds each element's build with debug
    /// commands and collects UI actions posted during the build so they run as one batch.
    /// </summary>
    internal sealed class OnlineDebuggingCompilerState : Owen.Compiling.ICompilerState, Owen.Compiling.ISynchronizationContext
    {
        private readonly ICollectProgramCommand _programCommandCollection;
        private readonly Owen.ExternalInterfaces.ICommand<System.Collections.Generic.List<System.Action>> _updateViewCommand;
        private readonly Owen.Compiling.OnlineDebugging.IVisibleElementSpecification _visibleElementSpecification;
        private readonly System.Threading.SynchronizationContext _syncContext;
        /// <summary>
        /// Actions posted during the current build; HandleFinishBuilding replaces the whole list so
        /// each batch is handed over once.
        /// </summary>
        private System.Collections.Generic.List<System.Action> _postActions;
        private readonly DebugValueRepository _debugValueRepository;
        public OnlineDebuggingCompilerState(ICollectProgramCommand programCommandCollection, DebugValueRepository debugValueRepository, Owen.ExternalInterfaces.ICommand<System.Collections.Generic.List<System.Action>> updateViewCommand, Owen.Compiling.OnlineDebugging.IVisibleElementSpecification visibleElementSpecification)
        {
            _programCommandCollection = programCommandCollection;
            _debugValueRepository = debugValueRepository;
            _updateViewCommand = updateViewCommand;
            _visibleElementSpecification = visibleElementSpecification;
            // Captures the constructing thread's SynchronizationContext, so the instance must be
            // created on a thread that has one; otherwise construction throws
            // InvalidOperationException.
            _syncContext = System.Threading.SynchronizationContext.Current ?? throw new System.InvalidOperationException();
            _postActions = new System.Collections.Generic.List<System.Action>();
            _debugValueRepository = debugValueRepository;
        }

        public void HandleStartBuilding()
        {
        }

        /// <summary>
        /// Any element that is not an IDebuggingElement throws InvalidOperationException before any
        /// command is added. Order matters: input debug commands come from a snapshot taken before
        /// element.Build and output debug commands from one taken after it, so they are collected
        /// before and after the element's own build output.
        /// </summary>
        public void HandleBuildElement(Owen.Compiling.IBuildingElement element, Owen.ProgrammableRelay.ProgramCode program, Owen.Compiling.ICompiler compiler)
        {
            var debuggingElement = element as IDebuggingElement ?? throw new System.InvalidOperationException();
            _programCommandCollection.AddUserProgramCommands(CreateInputDebugCommands(debuggingElement, program.GetSnapshot()));
            element.Build(program, compiler, this);
            _programCommandCollection.AddUserProgramCommands(CreateOutputDebugCommands(debuggingElement, program.GetSnapshot()));
        }

        public void HandleFinishBuilding()
        {
            // Swaps in a fresh list atomically, so actions posted from here on go to the next
            // batch while the taken list goes to the update command.
            System.Collections.Generic.List<System.Action> actions = System.Threading.Interlocked.Exchange(ref _postActions, new System.Collections.Generic.List<System.Action>());
            // Post runs the update asynchronously on the captured context, so the view command may
            // run after this method returns.
            _syncContext.Post(delegate
            {
                _updateViewCommand.Execute(actions);
            }, null);
        }

        /// <summary>
        /// Only appends to the current batch; nothing runs until HandleFinishBuilding passes the
        /// batch to the update command.
        /// </summary>
        public void Post(System.Action action)
        {
            _postActions.Add(action);
        }

        private System.Collections.Generic.IEnumerable<Owen.Compiling.OnlineDebugging.IUserProgramCommand> CreateInputDebugCommands(IDebuggingElement element, Owen.ProgrammableRelay.ProgramSnapshot programSnapshot)
        {
            return element.CreateInputDebugCommands(programSnapshot, _visibleElementSpecification, _debugValueRepository, this);
        }

        private System.Collections.Generic.IEnumerable<Owen.Compiling.OnlineDebugging.IUserProgramCommand> CreateOutputDebugCommands(IDebuggingElement element, Owen.ProgrammableRelay.ProgramSnapshot programSnapshot)
        {
            return element.CreateOutputDebugCommands(programSnapshot, _visibleElementSpecification, _debugValueRepository, this);
        }
    }
    [System.Serializable]
    public class OnlineDebuggingException : System.Exception
    {

        /// <summary>
        /// Uses the OnlineDebugException resource string as the message instead of the base
        /// default.
        /// </summary>
        public OnlineDebuggingException()
            : base(ProgramRelayFBD.Properties.Resources.OnlineDebugException)
        {

        }

        public OnlineDebuggingException(string message)
            : base(message)
        {
        }

        public OnlineDebuggingException(string message, System.Exception inner)
            : base(message, inner)
        {
        }

        protected OnlineDebuggingException(
            System.Runtime.Serialization.SerializationInfo info,
            System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
        }
    }
    /// <summary>
    /// Reads one stack value at an instruction number. CategoryOrder 0 places it before writers at
    /// the same instruction under StackCommandComparerByCategory, and DataSize 4 is what
    /// StackReadingDataBlockParser counts for its group.
    /// </summary>
    public sealed class ProgramStackReadingCommand : Owen.Compiling.OnlineDebugging.IUserProgramStackCommand, Owen.Compiling.OnlineDebugging.IUserProgramCommand
    {
        private readonly long _nextInstructionNumber;
        private readonly Owen.Compiling.OnlineDebugging.IOnlineDebugPinShape _simulationElementShape;
        public long NextInstructionNumber => _nextInstructionNumber;
        public Owen.Compiling.OnlineDebugging.IOnlineDebugPinShape PinShape => _simulationElementShape;
        public int CategoryOrder => 0;
        public int DataSize { get; } = 4;

        /// <summary>
        /// Negative numbers throw ArgumentException; values wider than 15 bits are accepted here
        /// but truncated by Pack.
        /// </summary>
        public ProgramStackReadingCommand(long nextInstructionNumber, Owen.Compiling.OnlineDebugging.IOnlineDebugPinShape simulationElementShape)
        {
            if (nextInstructionNumber < 0)
            {
                throw new System.ArgumentException(ProgramRelayFBD.Properties.Resources.NegativeInstructionNumber, "nextInstructionNumber");
            }
            _nextInstructionNumber = nextInstructionNumber;
            _simulationElementShape = simulationElementShape;
        }

        public void GoToAcceptedState()
        {
        }

        public override string ToString()
        {
            return $"{"ProgramStackReadingCommand"} [Instruction={_nextInstructionNumber}]";
        }

        /// <summary>
        /// Yields one 16-bit word: the instruction number masked to 15 bits, shifted left, with the
        /// low bit set to 1. Example on little-endian: instruction 5 gives 11, bytes 0x0B, 0x00;
        /// instruction 32768 masks to 0.
        /// </summary>
        public System.Collections.Generic.IEnumerable<byte> Pack()
        {
            uint value = (uint)((long)((ulong)_nextInstructionNumber & 32767uL) & (-1L));
            byte[] firstWord = System.BitConverter.GetBytes((ushort)((value << 1) | 1u));
            yield return firstWord[0];
            yield return firstWord[1];
        }

        /// <summary>
        /// Materializes the received bytes into an array before handing them to the pin shape.
        /// </summary>
        public void SetElementShapeValue(System.Collections.Generic.IEnumerable<byte> value)
        {
            _simulationElementShape.SetNewValue(System.Linq.Enumerable.ToArray(value));
        }

        public void ResetPinShapeValue()
        {
            _simulationElementShape.ResetValue();
        }
    }
    /// <summary>
    /// Writing command whose mode byte starts from 0xE0; when it reaches its accepted state it
    /// restores the pin's default background and unfreezes its value.
    /// </summary>
    public sealed class ProgramStackSingleWritingCommand : IUserProgramStackWritingCommand, Owen.Compiling.OnlineDebugging.IUserProgramStackCommand, Owen.Compiling.OnlineDebugging.IUserProgramCommand
    {
        private readonly long _nextInstructionNumber;
        private readonly int _stackCellOffset;
        private readonly byte[] _value;
        public ProgramStackSingleWritingCommand(long nextInstructionNumber, int stackCellOffset, byte[] value, Owen.Compiling.OnlineDebugging.IOnlineDebugPinShape pinShape)
        {
            if (nextInstructionNumber < 0)
            {
                throw new System.ArgumentException(ProgramRelayFBD.Properties.Resources.NegativeInstructionNumber, "nextInstructionNumber");
            }
            _nextInstructionNumber = nextInstructionNumber;
            _stackCellOffset = stackCellOffset;
            PinShape = pinShape;
            // ComplementBytes(value, 4) is evaluated once into an array, so Pack and
            // GetWritingValue both read the same stored bytes.
            _value = System.Linq.Enumerable.ToArray(Owen.General.ExtensionMethods.ComplementBytes(value, 4));
        }

        /// <summary>
        /// Yields the instruction word with the low bit cleared, then 0xE0 combined with the low 5
        /// bits of the stack cell offset, then the stored value bytes. Example: offset 3 gives mode
        /// byte 0xE3, and offset 35 also gives 0xE3 because 35 &amp; 0x1F is 3.
        /// </summary>
        public System.Collections.Generic.IEnumerable<byte> Pack()
        {
            uint value = (uint)((long)((ulong)_nextInstructionNumber & 32767uL) & (-1L));
            byte[] firstWord = System.BitConverter.GetBytes((ushort)((value << 1) & 0xFFFEu));
            yield return firstWord[0];
            yield return firstWord[1];
            yield return (byte)(0xE0u | ((uint)_stackCellOffset & 0x1Fu));
            byte[] array = _value;
            for (int i = 0; i < array.Length; i++)
            {
                yield return array[i];
            }
        }

        /// <summary>
        /// Unlike ProgramStackFixWritingCommand, this also resets the pin's background to the
        /// default colour before unfreezing it.
        /// </summary>
        public void GoToAcceptedState()
        {
            PinShape.SetBackgroundColor(NativeMethods.backgroundColorDefault);
            PinShape.UnfreezeChangeValue();
        }

        public long NextInstructionNumber => _nextInstructionNumber;
        public Owen.Compiling.OnlineDebugging.IOnlineDebugPinShape PinShape { get; }
        public int CategoryOrder => 1;

        public System.Collections.Generic.IEnumerable<byte> GetWritingValue()
        {
            return _value;
        }

        public override string ToString()
        {
            return string.Format("{0} [NextInstructionNumber={1}]", "ProgramStackSingleWritingCommand", _nextInstructionNumber);
        }
    }
    /// <summary>
    /// Same byte layout as ProgramStackSingleWritingCommand except that the mode byte starts from
    /// 0xC0, and its accepted state only unfreezes the pin, leaving its background as it is.
    /// </summary>
    public sealed class ProgramStackFixWritingCommand : IUserProgramStackWritingCommand, Owen.Compiling.OnlineDebugging.IUserProgramStackCommand, Owen.Compiling.OnlineDebugging.IUserProgramCommand
    {
        private readonly long _nextInstructionNumber;

        private readonly int _stackCellOffset;

        private readonly byte[] _value;

        public ProgramStackFixWritingCommand(long nextInstructionNumber, int stackCellOffset, byte[] value, Owen.Compiling.OnlineDebugging.IOnlineDebugPinShape pinShape)
        {
            if (nextInstructionNumber < 0)
            {
                throw new System.ArgumentException(ProgramRelayFBD.Properties.Resources.NegativeInstructionNumber, "nextInstructionNumber");
            }
            _nextInstructionNumber = nextInstructionNumber;
            _stackCellOffset = stackCellOffset;
            PinShape = pinShape;
            _value = System.Linq.Enumerable.ToArray(Owen.General.ExtensionMethods.ComplementBytes(value, 4));
        }

        /// <summary>
        /// Returns the stored array itself, so a caller that modifies it changes what Pack later
        /// sends.
        /// </summary>
        public System.Collections.Generic.IEnumerable<byte> GetWritingValue()
        {
            return _value;
        }

        /// <summary>
        /// Example: instruction 5 and offset 3 give 0x0A, 0x00, 0xC3 on little-endian, followed by
        /// the value bytes.
        /// </summary>
        public System.Collections.Generic.IEnumerable<byte> Pack()
        {
            uint value = (uint)((long)((ulong)_nextInstructionNumber & 32767uL) & (-1L));
            byte[] firstWord = System.BitConverter.GetBytes((ushort)((value << 1) & 0xFFFEu));
            yield return firstWord[0];
            yield return firstWord[1];
            yield return (byte)(0xC0u | ((uint)_stackCellOffset & 0x1Fu));
            byte[] array = _value;
            for (int i = 0; i < array.Length; i++)
            {
                yield return array[i];
            }
        }

        public void GoToAcceptedState()
        {
            PinShape.UnfreezeChangeValue();
        }

        public long NextInstructionNumber => _nextInstructionNumber;
        public Owen.Compiling.OnlineDebugging.IOnlineDebugPinShape PinShape { get; }
        public int CategoryOrder => 1;

        public override string ToString()
        {
            return string.Format("{0} [Instruction={1}]", "ProgramStackFixWritingCommand", _nextInstructionNumber);
        }
    }
    public sealed class SetPinShapeStyleService
    {
        /// <summary>
        /// Both text styles are created once and shared by every pin this service styles.
        /// </summary>
        private readonly Nevron.GraphicsCore.NTextStyle _defaultTextStyle;

        private readonly Nevron.GraphicsCore.NTextStyle _fixedTextStyle;

        /// <summary>
        /// Assigned to pins by SwitchToFixState; if never set, that method assigns null.
        /// </summary>
        public ProgramRelayFBD.DomainLayer.Factories.IImageFactory SvgImageFactory { get; set; }

        public SetPinShapeStyleService()
        {
            _defaultTextStyle = new Nevron.GraphicsCore.NTextStyle(new Nevron.GraphicsCore.NFontStyle(ElementBlock.FontName, ElementBlock.FontSize))
            {
                FillStyle = new Nevron.GraphicsCore.NColorFillStyle(System.Drawing.Color.Black)
            };

            _fixedTextStyle = new Nevron.GraphicsCore.NTextStyle(new Nevron.GraphicsCore.NFontStyle(ElementBlock.FontName, ElementBlock.FontSize))
            {
                FillStyle = new Nevron.GraphicsCore.NColorFillStyle(System.Drawing.Color.White)
            };
        }

        public void SwitchToDefaultState(ProgramRelayFBD.DomainLayer.Simulation.ShapeValue pinShape)
        {
            // A new fill style is created on each call, while the text style instance is shared.
            pinShape.Style.FillStyle = new Nevron.GraphicsCore.NColorFillStyle(NativeMethods.backgroundColorDefault);
            pinShape.Style.TextStyle = _defaultTextStyle;
            pinShape.ImageFactory = null;
        }

        public void SwitchToFixState(ProgramRelayFBD.DomainLayer.Simulation.ShapeValue pinShape)
        {
            pinShape.Style.FillStyle = new Nevron.GraphicsCore.NColorFillStyle(System.Drawing.Color.Blue);
            pinShape.Style.TextStyle = _fixedTextStyle;
            pinShape.ImageFactory = SvgImageFactory;
        }

        /// <summary>
        /// Changes only the fill to yellow; the text style and image factory stay as the previous
        /// state left them.
        /// </summary>
        public void SwitchToWaitingState(ProgramRelayFBD.DomainLayer.Simulation.ShapeValue pinShape)
        {
            pinShape.Style.FillStyle = new Nevron.GraphicsCore.NColorFillStyle(System.Drawing.Color.Yellow);
        }
    }
    public sealed class StackCommandComparerByCategory : System.Collections.Generic.IComparer<Owen.Compiling.OnlineDebugging.IUserProgramStackCommand>
    {
        public static System.Collections.Generic.IComparer<Owen.Compiling.OnlineDebugging.IUserProgramStackCommand> Instance { get; } = new StackCommandComparerByCategory();

        /// <summary>
        /// Orders only commands that share an instruction number: a reader (CategoryOrder 0)
        /// against a writer (1) gives -1. Different instruction numbers, or a null on either side,
        /// compare as equal.
        /// </summary>
        public int Compare(Owen.Compiling.OnlineDebugging.IUserProgramStackCommand x, Owen.Compiling.OnlineDebugging.IUserProgramStackCommand y)
        {
            if (x == null || y == null)
            {
                return 0;
            }
            if (x.NextInstructionNumber != y.NextInstructionNumber)
            {
                return 0;
            }
            return x.CategoryOrder - y.CategoryOrder;
        }
    }
    public sealed class StackCommandComparerByInstructionNumber : System.Collections.Generic.IEqualityComparer<Owen.Compiling.OnlineDebugging.IUserProgramCommand>
    {
        public static System.Collections.Generic.IEqualityComparer<Owen.Compiling.OnlineDebugging.IUserProgramCommand> Instance { get; } = new StackCommandComparerByInstructionNumber();

        private StackCommandComparerByInstructionNumber()
        {
        }

        /// <summary>
        /// Requires the same runtime type and, for stack commands, the same NextInstructionNumber:
        /// two reading commands at instruction 7 are equal, but a reader and a writer at 7 are not.
        /// Other commands fall back to their own Equals.
        /// </summary>
        public bool Equals(Owen.Compiling.OnlineDebugging.IUserProgramCommand x, Owen.Compiling.OnlineDebugging.IUserProgramCommand y)
        {
            if (x == null || y == null || x.GetType() != y.GetType())
            {
                return false;
            }
            if (x is Owen.Compiling.OnlineDebugging.IUserProgramStackCommand userProgramStackCommand && y is Owen.Compiling.OnlineDebugging.IUserProgramStackCommand userProgramStackCommand2)
            {
                return userProgramStackCommand.NextInstructionNumber == userProgramStackCommand2.NextInstructionNumber;
            }
            return x.Equals(y);
        }

        /// <summary>
        /// Mixes the runtime type into the hash, matching Equals, which also requires the same
        /// type.
        /// </summary>
        public int GetHashCode(Owen.Compiling.OnlineDebugging.IUserProgramCommand obj)
        {
            if (obj is Owen.Compiling.OnlineDebugging.IUserProgramStackCommand { NextInstructionNumber: var nextInstructionNumber })
            {
                return obj.GetType().GetHashCode() * 397 ^ nextInstructionNumber.GetHashCode();
            }
            return obj.GetHashCode();
        }
    }
    public sealed class StackCommandComparerByPinShape : System.Collections.Generic.IEqualityComparer<Owen.Compiling.OnlineDebugging.IUserProgramCommand>
    {
        public static System.Collections.Generic.IEqualityComparer<Owen.Compiling.OnlineDebugging.IUserProgramCommand> Instance { get; } = new StackCommandComparerByPinShape();

        private StackCommandComparerByPinShape()
        {
        }

        /// <summary>
        /// Reference equality is checked first. Two stack commands are equal when their PinShape is
        /// the same object, whatever their type or instruction number, so a reader and a writer on
        /// one pin match.
        /// </summary>
        public bool Equals(Owen.Compiling.OnlineDebugging.IUserProgramCommand x, Owen.Compiling.OnlineDebugging.IUserProgramCommand y)
        {
            if (x == y)
            {
                return true;
            }
            if (x == null || y == null)
            {
                return false;
            }
            if (x is Owen.Compiling.OnlineDebugging.IUserProgramStackCommand userProgramStackCommand && y is Owen.Compiling.OnlineDebugging.IUserProgramStackCommand userProgramStackCommand2)
            {
                return userProgramStackCommand.PinShape == userProgramStackCommand2.PinShape;
            }
            return x.Equals(y);
        }

        /// <summary>
        /// Hashes by the pin shape, so commands that share a pin shape reference get the same hash,
        /// as Equals requires.
        /// </summary>
        public int GetHashCode(Owen.Compiling.OnlineDebugging.IUserProgramCommand obj)
        {
            if (obj is Owen.Compiling.OnlineDebugging.IUserProgramStackCommand userProgramStackCommand)
            {
                return userProgramStackCommand.PinShape.GetHashCode();
            }
            return obj.GetHashCode();
        }
    }
    public sealed class StackReadingDataBlockParser
    {
        /// <summary>
        /// Each entry pairs a pointer that takes its bytes from the received data with the reading
        /// commands that receive those bytes; list order is the order in which entries are
        /// processed.
        /// </summary>
        private readonly System.Collections.Generic.List<(IDataBlockPointer DataBlockPointer, System.Collections.Generic.ICollection<ProgramStackReadingCommand> Commands)> _dataBlockPointers;

        private readonly int _totalDataSize;
        public StackReadingDataBlockParser(System.Collections.Generic.IEnumerable<(IDataBlockPointer dataBlockPointer, System.Collections.Generic.ICollection<ProgramStackReadingCommand> commands)> dataBlockPointers)
        {
            _dataBlockPointers = System.Linq.Enumerable.ToList(dataBlockPointers);
            // Each entry counts once, by its first command's DataSize, however many readers it
            // holds; an empty collection adds 0. Example: three non-empty entries of 4-byte
            // readers give 12.
            _totalDataSize = System.Linq.Enumerable.Sum(_dataBlockPointers, ((IDataBlockPointer DataBlockPointer, System.Collections.Generic.ICollection<ProgramStackReadingCommand> Commands) item) => System.Linq.Enumerable.FirstOrDefault(item.Commands)?.DataSize ?? 0);
        }

        /// <summary>
        /// More bytes than expected throws OnlineDebuggingException, but fewer are accepted. Every
        /// pointer gets the whole list and takes its own part, and processing stops at the first
        /// pointer that yields no bytes, leaving the pin shapes of later entries unchanged.
        /// </summary>
        public void UpdatePinShapes(System.Collections.Generic.IEnumerable<byte> data)
        {
            var list = System.Linq.Enumerable.ToList(data);
            if (list.Count > _totalDataSize)
            {
                throw new OnlineDebuggingException(ProgramRelayFBD.Properties.Resources.ReceivedDataBlockMoreCalculated);
            }
            foreach (var (dataBlockPointer, collection) in _dataBlockPointers)
            {
                byte[] array = System.Linq.Enumerable.ToArray(dataBlockPointer.GetData(list));
                if (array.Length == 0)
                {
                    break;
                }
                foreach (ProgramStackReadingCommand item in collection)
                {
                    // Every reader in the entry receives the same array instance.
                    item.SetElementShapeValue(array);
                }
            }
        }
    }
    [System.Serializable]
    public class ToggleBitException : System.Exception
    {

        // Constructors
        public ToggleBitException() { }
        public ToggleBitException(string message) : base(message) { }
        public ToggleBitException(string message, System.Exception inner) : base(message, inner) { }
        protected ToggleBitException(
            System.Runtime.Serialization.SerializationInfo info,
            System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
    }
    /// <summary>
    /// Reassembles one data unit from blocks keyed by their offset until the end, rejecting blocks
    /// that overlap ones already stored.
    /// </summary>
    public sealed class WhollyDataUnitBuilder
    {
        private readonly System.Collections.Generic.SortedDictionary<int, byte[]> _dataUnits;

        private readonly AttemptCounter _attemptCounter;

        public WhollyDataUnitBuilder()
        {
            _dataUnits = new System.Collections.Generic.SortedDictionary<int, byte[]>();
            // Counts rejected overlapping blocks; it is constructed with 3 and reset by every
            // successful add.
            _attemptCounter = new AttemptCounter(3);
        }

        /// <summary>
        /// A block covers positions offsetUntilEnd through offsetUntilEnd + length - 1. An
        /// overlapping block is dropped and counted, and once TryIncrement fails
        /// OnlineDebuggingException is thrown. Example: after a 4-byte block at 0 (0..3), a block
        /// at 2 overlaps and is dropped, while one at 4 (4..7) is added.
        /// </summary>
        public void AddBlock(int offsetUntilEnd, byte[] dataBlock)
        {
            if (offsetUntilEnd < 0)
            {
                throw new System.ArgumentOutOfRangeException("offsetUntilEnd");
            }
            if (IsNotIntersected(offsetUntilEnd, offsetUntilEnd + dataBlock.Length - 1))
            {
                _dataUnits.Add(offsetUntilEnd, dataBlock);
                _attemptCounter.Reset();
            }
            else if (!_attemptCounter.TryIncrement())
            {
                throw new OnlineDebuggingException(ProgramRelayFBD.Properties.Resources.DeviceSendWrongCommandBlockData);
            }
        }

        /// <summary>
        /// Joins blocks from the highest key down to the lowest, because a larger offset until the
        /// end lies earlier in the unit. Example: blocks at 4 and 0 give block 4's bytes, then
        /// block 0's. Gaps between blocks are not filled.
        /// </summary>
        public byte[] GetResult() => System.Linq.Enumerable.ToArray(System.Linq.Enumerable.SelectMany(System.Linq.Enumerable.Reverse(_dataUnits), (System.Collections.Generic.KeyValuePair<int, byte[]> item) => item.Value));

        /// <summary>
        /// True when the closed range from beginPosition to endPosition shares no position with any
        /// stored block; with nothing stored it is true.
        /// </summary>
        private bool IsNotIntersected(int beginPosition, int endPosition) => System.Linq.Enumerable.All(_dataUnits, delegate (System.Collections.Generic.KeyValuePair<int, byte[]> item)
        {
            int lastPosition = item.Key + item.Value.Length - 1;
            return lastPosition < beginPosition || endPosition < item.Key;
        });
    }

    [System.Serializable]
    public class WritingCommandWasNotAddedToBlockException : System.Exception
    {
        /// <summary>
        /// Takes its message from the CommandBlockBufferOverflow resource; there is no constructor
        /// that accepts a message.
        /// </summary>
        public WritingCommandWasNotAddedToBlockException() : base(ProgramRelayFBD.Properties.Resources.CommandBlockBufferOverflow)
        {
        }
        protected WritingCommandWasNotAddedToBlockException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
        }
    }
}
