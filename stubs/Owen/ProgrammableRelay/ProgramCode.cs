// Stand-in for the maker's framework: the program being compiled, its value stack and snapshots (Owen.ProgrammableRelay).
using System.Collections;

namespace Owen.ProgrammableRelay
{
    /// <summary>
    /// The user program being compiled: elements append operation codes, variable accesses and constants,
    /// and the simulator works on its value stack. Code is kept one byte to an entry.
    /// </summary>
    public class ProgramCode : Owen.General.IProgram
    {
        private readonly List<int> _code = new();
        private readonly List<KeyValuePair<int, Func<IEnumerable<int>>>> _lazyCode = new();
        private readonly List<FunctionalBlockInstance> _blockInstances = new();
        private readonly int _stackCellSize;
        private int _nextVariableIndex;

        public ProgramCode(Generator generator, int stackCellSize)
        {
            Generator = generator ?? throw new ArgumentNullException(nameof(generator));
            _stackCellSize = stackCellSize > 0 ? stackCellSize : 4;
            Stack = new StackBuild(_stackCellSize);
        }

        /// <summary>Generator that owns the variables and memory of the device.</summary>
        public Generator Generator { get; }

        /// <summary>Value stack the program works on while it is built and simulated.</summary>
        public StackBuild Stack { get; }

        /// <summary>Appends the operation code of a block that takes its arguments from the stack.</summary>
        public void AddFunctionalBlockToCode(FB block)
        {
            AddOperationCode(block);
            Generator.CountFunctionalBlock();
        }

        /// <summary>Appends the operation code of a block instance followed by the id of its memory.</summary>
        public void AddFunctionalBlockToCode(FunctionalBlockInstance instance)
        {
            if (instance == null) throw new ArgumentNullException(nameof(instance));
            AddOperationCode(instance.Block);
            AddWord(instance.Instance.Id);
            Generator.CountFunctionalBlock();
        }

        /// <summary>Appends an operation on a variable: the code and the variable's id.</summary>
        public void AddVariableBlockToCode(int variableId, FB block)
        {
            AddOperationCode(block);
            AddWord(variableId);
        }

        /// <summary>Appends a constant: its code, its length and its bytes.</summary>
        public void AddConstantBlockToCode(byte[] value)
        {
            if (value == null) throw new ArgumentNullException(nameof(value));
            AddOperationCode(FB.ConstantBlock);
            _code.Add(value.Length & 0xFF);
            foreach (var b in value) _code.Add(b);
        }

        /// <summary>Reserves a place at <paramref name="position"/> that is filled when the code is taken.</summary>
        public void AddLazyCode(int position, Func<IEnumerable<int>> code)
        {
            _lazyCode.Add(new KeyValuePair<int, Func<IEnumerable<int>>>(position, code ?? throw new ArgumentNullException(nameof(code))));
        }

        /// <summary>Size in bytes of the code appended so far.</summary>
        public int GetCodeSize() => _code.Count;

        /// <summary>The code: every appended byte, with the lazy parts computed and put in their places.</summary>
        public IEnumerable<int> GetCode()
        {
            var result = new List<int>(_code);
            foreach (var lazy in _lazyCode.OrderByDescending(item => item.Key))
                result.InsertRange(Math.Min(lazy.Key, result.Count), lazy.Value());
            return result;
        }

        /// <summary>Code as bytes, as it is written to the device.</summary>
        public byte[] GetCodeBytes() => GetCode().Select(item => (byte)item).ToArray();

        public int GetNextIndexVariable() => _nextVariableIndex++;

        public void ResetVariableIndexCounter() => _nextVariableIndex = 0;

        public BaseVariable GetVariable(int index) => Generator.GetVariable(index);

        public BaseVariable CreateVariable(int index, VariableType type, StorageType storage) =>
            Generator.CreateVariable(index, type, storage, null);

        public BaseVariable CreateRetainVariable(int index, VariableType type, object defaultValue) =>
            Generator.CreateVariable(index, type, StorageType.Retain, defaultValue);

        public BaseVariable CreateVariableByReferences(int index, VariableType type, IEnumerable<BaseReferenceToVariableDescriptor> references) =>
            Generator.CreateVariable(index, type, Generator.DetermineVariableStorage(references), null);

        public BaseVariable GetInputNetworkVariable(int index) => Generator.GetNetworkVariable(index, true);

        public BaseVariable CreateInputNetworkVariable(int index, VariableType type, object defaultValue) =>
            Generator.CreateNetworkVariable(index, type, true, defaultValue);

        public BaseVariable GetOutputNetworkVariable(int index) => Generator.GetNetworkVariable(index, false);

        public BaseVariable CreateOutputNetworkVariable(int index, VariableType type, object defaultValue) =>
            Generator.CreateNetworkVariable(index, type, false, defaultValue);

        /// <summary>Id of the variable of the device's input number <paramref name="inputNumber"/>.</summary>
        public int GetInput(int inputNumber) => Generator.GetInputVariable(inputNumber).Id;

        /// <summary>Id of the variable of the device's output number <paramref name="outputNumber"/>.</summary>
        public int GetOutput(int outputNumber) => Generator.GetOutputVariable(outputNumber).Id;

        /// <summary>
        /// The memory of the owner's instance of a block with state. It is made on the first pass over the elements and the
        /// same one is given on every later pass, so that the block keeps its state from one cycle to the next.
        /// </summary>
        public FunctionalBlockInstance CreateBlockInstance(object owner, FB block) => GetOrCreateBlockInstance(owner, block, out _);

        /// <summary>
        /// The owner's instance of the block, made in <paramref name="storage"/>; <paramref name="created"/> tells whether it was made now.
        /// </summary>
        internal FunctionalBlockInstance GetOrCreateBlockInstance(object owner, FB block, out bool created, StorageType storage = StorageType.Static)
        {
            var instance = _blockInstances.FirstOrDefault(item => ReferenceEquals(item.Owner, owner) && item.Block == block);
            created = instance == null;
            if (created)
            {
                var memory = Generator.CreateVariable(Generator.NextFreeVariableId(), VariableType.FunctionBlock, storage, null);
                instance = new FunctionalBlockInstance(owner, block, memory, Generator);
                _blockInstances.Add(instance);
            }

            return instance;
        }

        /// <summary>The block instances of the program, in the order they were made.</summary>
        internal IReadOnlyList<FunctionalBlockInstance> BlockInstances => _blockInstances;

        /// <summary>Starts a new pass over the elements: the code is appended from its start again; variables and block instances stay.</summary>
        internal void RestartCode()
        {
            _code.Clear();
            _lazyCode.Clear();
        }

        public void PushStackValue(byte[] value, Func<string> description) => Stack.PushCell(new StackCell(value, description?.Invoke()));

        public StackCell PopStackCell() => Stack.Pop();

        /// <summary>State of the stack and of the instruction counter at this point of the program.</summary>
        public ProgramSnapshot GetSnapshot() => new ProgramSnapshot(Stack.Cast<StackCell>().ToList(), GetCodeSize());

        private void AddOperationCode(FB block)
        {
            AddWord((int)block);
        }

        private void AddWord(int value)
        {
            _code.Add(value & 0xFF);
            _code.Add((value >> 8) & 0xFF);
        }
    }

    /// <summary>Value stack of the program being built; the deepest it went is kept.</summary>
    public class StackBuild : Stack
    {
        private readonly int _cellSize;

        public StackBuild(int cellSize)
        {
            _cellSize = cellSize;
        }

        /// <summary>Greatest number of cells the stack held at once.</summary>
        public int MaxDepth { get; private set; }

        public void PushCell(StackCell cell)
        {
            Push(cell ?? throw new ArgumentNullException(nameof(cell)));
            MaxDepth = Math.Max(MaxDepth, Count);
        }

        /// <summary>Pushes a value, widened or cut to the size of one cell.</summary>
        public void PushValue(byte[] value, Func<string> description = null)
        {
            var cell = new byte[_cellSize];
            if (value != null) Array.Copy(value, cell, Math.Min(value.Length, cell.Length));
            PushCell(new StackCell(cell, description?.Invoke()));
        }

        /// <summary>Pushes the simulated value of a variable.</summary>
        public void PushVariable(BaseVariable variable, Func<string> description)
        {
            if (variable == null) throw new ArgumentNullException(nameof(variable));
            var cell = new byte[_cellSize];
            var value = variable.Value ?? Array.Empty<byte>();
            Array.Copy(value, cell, Math.Min(value.Length, cell.Length));
            PushCell(new StackCell(cell, description?.Invoke()));
        }

        public new StackCell Pop() => (StackCell)base.Pop();

        /// <summary>The cells from the top of the stack down.</summary>
        public new IEnumerator<StackCell> GetEnumerator() => this.Cast<StackCell>().GetEnumerator();
    }

    /// <summary>One cell of the value stack.</summary>
    public class StackCell
    {
        public static readonly StackCell Empty = new();

        public StackCell()
            : this(new byte[4], null)
        {
        }

        public StackCell(byte[] value, string description)
        {
            Value = value ?? Array.Empty<byte>();
            Description = description;
        }

        public byte[] Value { get; set; }

        public string Description { get; }

        /// <summary>Number of the instruction after which the cell is read while debugging on line.</summary>
        public long NextInstructionNumber { get; set; }

        public override string ToString() => Description ?? BitConverter.ToString(Value);
    }

    /// <summary>State of a program at one point: the stack, top first, and the instruction counter.</summary>
    public class ProgramSnapshot
    {
        public ProgramSnapshot(IReadOnlyList<StackCell> stackCells, long instructionCounterValue)
        {
            StackCells = stackCells;
            InstructionCounterValue = instructionCounterValue;
        }

        public IReadOnlyList<StackCell> StackCells { get; }

        public long InstructionCounterValue { get; }
    }

    /// <summary>Memory of one instance of a block with state, and the variables it is made of.</summary>
    public class FunctionalBlockInstance
    {
        private readonly Generator _generator;

        public FunctionalBlockInstance(object owner, FB block, BaseVariable instance, Generator generator)
        {
            Owner = owner;
            Block = block;
            Instance = instance;
            _generator = generator;
        }

        public object Owner { get; }

        public FB Block { get; }

        /// <summary>Variable that holds the instance's memory.</summary>
        public BaseVariable Instance { get; }

        /// <summary>Sets the initial value of a named field of the instance.</summary>
        public void SetValue(string name, object value)
        {
            var index = Array.FindIndex(FunctionalBlocks.GetBlock(Block).Variables, item => item.Name == name);
            if (index >= 0 && value != null) GetVariables()[index].SetSimulationValue(VariableValueConverter.Instance.ConvertFrom(value, GetVariables()[index].Template.ValueType));
        }

        /// <summary>Variables of the instance's fields, in the order of the block's template, placed on first use where the instance's memory is.</summary>
        public List<BaseVariable> GetVariables()
        {
            if (_fields.Count == 0)
            {
                foreach (var field in FunctionalBlocks.GetBlock(Block).Variables)
                {
                    var variable = _generator.CreateVariable(_generator.NextFreeVariableId(), field.ValueType, Instance.Template.StorageType, null);
                    variable.Template.Name = field.Name;
                    _fields.Add(variable);
                }
            }

            return _fields;
        }

        private readonly List<BaseVariable> _fields = new();
    }
}
