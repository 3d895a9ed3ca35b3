// Stand-in for the maker's framework: the compiler's contracts and the linker that builds a program from its elements (Owen.Compiling).
using System.IO;
using System.Threading;
using Owen.ProgrammableRelay;

namespace Owen.Compiling
{
    /// <summary>Severity of a compiler message.</summary>
    public enum ClassError
    {
        Ok,
        Warning,
        Error,
        IsError,
        Hard,
        FatalError,
        InternalError,
        DeviceGodError,
        VariableNotInit,
    }

    /// <summary>What elements ask of the compiler while they are built.</summary>
    public interface ICompiler
    {
        void AddElementWithError(IBuildingElement el, ClassError category);

        void AddInputValuePullingCode(BaseVariable variable, GlobalVariableIndex address, ProgramCode programCode, ISynchronizationContext context);

        void GenerateDemultiplexerCode(int variableId, GlobalVariableIndex inputVariableIndex, ProgramCode program, ISynchronizationContext synchronization);

        uint GetSimulatorTime();

        bool GetSimulatorModeEnabled();

        DateTime GetSimulatorCurrentDateTime();

        void AddIntermediateSimulatorPoint(DateTime dateTime);

        void AddIntermediateSimulatorPoint(uint timeInterval, uint currentTime);

        void CompilePrograms(ProgramItem programItem, CancellationToken cancellationToken);

        Task StepRunning(ProgramItem programItem, CancellationToken cancellationToken);
    }

    /// <summary>Hands work to the view after the build: actions posted here run when the build is done.</summary>
    public interface ISynchronizationContext
    {
        void Post(Action action);
    }

    /// <summary>Something that puts its code into a program.</summary>
    public interface IBuildingElement
    {
        void Build(ProgramCode program, ICompiler compiler, ISynchronizationContext context);

        void SimulationInput(ProgramCode program, ICompiler compiler, ISynchronizationContext context);

        void SimulationOutput(ProgramCode program, ICompiler compiler, ISynchronizationContext context);
    }

    /// <summary>How the compiler builds each element: plainly, for the simulator, or for on-line debugging.</summary>
    public interface ICompilerState
    {
        void HandleStartBuilding();

        void HandleBuildElement(IBuildingElement element, ProgramCode program, ICompiler compiler);

        void HandleFinishBuilding();
    }

    /// <summary>Tells whether a program in the device is the one the project builds.</summary>
    public interface IProgramVerification
    {
        bool CheckProgramByHash(uint programHash);
    }

    /// <summary>A program with the elements, in order, that make it.</summary>
    public class ProgramItem : IProgramVerification
    {
        public ProgramItem(ProgramCode program, IEnumerable<IBuildingElement> elements, Guid documentUniqueId)
        {
            Program = program ?? throw new ArgumentNullException(nameof(program));
            Elements = elements?.ToList() ?? throw new ArgumentNullException(nameof(elements));
            DocumentUniqueId = documentUniqueId;
        }

        public ProgramCode Program { get; }

        public IReadOnlyList<IBuildingElement> Elements { get; }

        public Guid DocumentUniqueId { get; }

        /// <summary>True when the hash the device gives is the CRC-32 of this program's code.</summary>
        public bool CheckProgramByHash(uint programHash) =>
            programHash == Generator.ProgramCrc.Compute(Program.GetCodeBytes());
    }

    /// <summary>Builds the elements of a program one by one through the compiler's state and writes the result.</summary>
    public class ProgramLinker
    {
        private readonly ICompiler _compiler;
        private ProgramCode _lastProgram;

        public ProgramLinker(ICompiler compiler, ICompilerState state)
        {
            _compiler = compiler ?? throw new ArgumentNullException(nameof(compiler));
            State = state ?? throw new ArgumentNullException(nameof(state));
        }

        public ICompilerState State { get; set; }

        /// <summary>Run after the elements of a program, to add the code that ends it.</summary>
        public Action<ProgramCode, ICompiler> AddCodeToEndProgramCommand { get; set; }

        /// <summary>Builds every element of the program and then the code that ends it.</summary>
        public void CompileProgram(ProgramItem programItem, CancellationToken cancellationToken)
        {
            CompilingElements(programItem.Program, programItem.Elements, cancellationToken);
            AddCodeToEndProgramCommand?.Invoke(programItem.Program, _compiler);
            _lastProgram = programItem.Program;
        }

        /// <summary>Builds the elements in order, the code from its start; the state decides how each is built.</summary>
        public void CompilingElements(ProgramCode program, IEnumerable<IBuildingElement> elements, CancellationToken cancellationToken)
        {
            program.RestartCode();
            State.HandleStartBuilding();
            try
            {
                foreach (var element in elements)
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    State.HandleBuildElement(element, program, _compiler);
                }
            }
            finally
            {
                State.HandleFinishBuilding();
            }
        }

        /// <summary>Writes the last program compiled, as the generator lays it out.</summary>
        public void StartBuildingGeneratorToStream(Generator generator, Stream stream)
        {
            if (_lastProgram == null) throw new InvalidOperationException();
            generator.WriteTo(_lastProgram, stream);
        }
    }

    /// <summary>
    /// Builders of the blocks that need more than their operation code: each reserves the block's memory and adds its code.
    /// A block's instance is made on the first pass over the program with the presets its element gives (a timer's times in
    /// ms from the seconds the element holds, a counter's count) in its fields, and kept from then on.
    /// </summary>
    public static class BuilderFactory
    {
        public static readonly IReadOnlyDictionary<FB, Func<ProgramCode, IBuilderContract, object>> Builders =
            Enum.GetValues(typeof(FB)).Cast<FB>().Distinct().ToDictionary(item => item, item => (Func<ProgramCode, IBuilderContract, object>)((program, element) => Build(item, program, element)));

        private static object Build(FB block, ProgramCode program, IBuilderContract element)
        {
            switch (block)
            {
                case FB.Constant:
                    var value = ToBytes(element.GetValueToBuilder("Value", program));
                    program.AddConstantBlockToCode(value);
                    return value;
                case FB.RS:
                    // A bit constant: the operation sets (1) or resets (0) the cell it pushes.
                    var bit = ToBytes(element.GetValueToBuilder("Value", program));
                    program.AddVariableBlockToCode(BitConverter.ToInt32(bit, 0) != 0 ? 1 : 0, block);
                    return bit;
                case FB.Загрузить:
                case FB.Сохранить:
                    // Reading or writing a field of the linked block, whose instance must be built before: the operation loads
                    // or stores the field's variable.
                    var linked = element.GetValueToBuilder("ValueType", program);
                    var target = program.BlockInstances.FirstOrDefault(item => ReferenceEquals(item.Owner, linked))
                        ?? throw new InvalidOperationException($"{linked} has no instance in the program yet.");
                    program.AddVariableBlockToCode(target.GetVariables()[Convert.ToInt32(element.GetValueToBuilder("Value", program))].Id, block);
                    return target;
                case FB.TimerPuls:
                case FB.TimerOn:
                case FB.TOF:
                case FB.BLINK:
                    return AddInstance(program, element, block).Instance.Address;
                default:
                    return AddInstance(program, element, block);
            }
        }

        /// <summary>
        /// The element's instance of a block apart from the program's code: with shared data the instance that the code uses,
        /// otherwise a new one; an instance made now gets its presets.
        /// </summary>
        internal static FunctionalBlockInstance CreateAlternateBlock(ProgramCode program, bool isShareData, IBuilderContract element, FB block)
        {
            if (isShareData)
            {
                var shared = program.GetOrCreateBlockInstance(element, block, out var created);
                if (created)
                    SetPresets(shared, program);
                return shared;
            }

            var memory = program.Generator.CreateVariable(program.Generator.NextFreeVariableId(), VariableType.FunctionBlock, StorageType.Static, null);
            var instance = new FunctionalBlockInstance(element, block, memory, program.Generator);
            SetPresets(instance, program);
            return instance;
        }

        /// <summary>Adds the block and its instance to the code; an instance made now gets its presets, a counter's in retained memory when its element asks.</summary>
        private static FunctionalBlockInstance AddInstance(ProgramCode program, IBuilderContract element, FB block)
        {
            var retained = block is FB.CTC or FB.CTCFB && Convert.ToBoolean(element.GetValueToBuilder("IsUseRetain", program));
            var instance = program.GetOrCreateBlockInstance(element, block, out var created, retained ? StorageType.Retain : StorageType.Static);
            if (created)
                SetPresets(instance, program);
            program.AddFunctionalBlockToCode(instance);
            return instance;
        }

        /// <summary>Puts the presets that the instance's element gives in the fields where the block reads them.</summary>
        private static void SetPresets(FunctionalBlockInstance instance, ProgramCode program)
        {
            var element = (IBuilderContract)instance.Owner;
            var presets = instance.Block switch
            {
                FB.TimerPuls or FB.TimerOn or FB.TOF => new[] { Milliseconds(element.GetValueToBuilder("Time", program)) },
                FB.BLINK => new[] { Milliseconds(element.GetValueToBuilder("TimeOn", program)), Milliseconds(element.GetValueToBuilder("TimeOff", program)) },
                FB.CTC => new[] { Count(element.GetValueToBuilder("Value", program)) },
                FB.CTCFB => new[] { 0u, 0u, 0u, Count(element.GetValueToBuilder("Value", program)) },
                _ => Array.Empty<uint>(),
            };
            var fields = instance.GetVariables();
            for (var index = 0; index < presets.Length; index++)
                fields[index].SetSimulationValue(BitConverter.GetBytes(presets[index]));
        }

        /// <summary>Milliseconds, rounded, of a time in seconds.</summary>
        private static uint Milliseconds(object seconds) => (uint)Math.Floor(Convert.ToSingle(seconds) * 1000 + 0.5);

        private static uint Count(object value) => Convert.ToUInt32(value);

        private static byte[] ToBytes(object value) => value switch
        {
            null => new byte[4],
            bool b => BitConverter.GetBytes(b ? 1 : 0),
            float f => BitConverter.GetBytes(f),
            double d => BitConverter.GetBytes((float)d),
            uint u => BitConverter.GetBytes(u),
            IConvertible c => BitConverter.GetBytes(c.ToInt32(null)),
            _ => new byte[4],
        };
    }

    /// <summary>Duplicates the value on top of the stack.</summary>
    public static class DupBuilder
    {
        public static void Build(ProgramCode program, object element) => program.AddFunctionalBlockToCode(FB.DD);
    }
}

namespace Owen.Compiling.Export
{
    using Nevron.Diagram;

    /// <summary>An element whose size the user may change; its interaction style says how.</summary>
    public interface IResizeElement
    {
        NInteractionStyle InteractionStyle { get; set; }
    }

    /// <summary>An operation with one constant operand, such as the id of a variable.</summary>
    public sealed class ConstantElement<T> : IBuildingElement
    {
        private ConstantElement(FB block, T value)
        {
            Block = block;
            Value = value;
        }

        public FB Block { get; }

        public T Value { get; }

        public static ConstantElement<T> Create(FB block, T value) => new(block, value);

        /// <summary>Adds the operation: with an integer operand as a variable operation, with none alone, otherwise followed by the operand as a constant.</summary>
        public void Build(ProgramCode program, ICompiler compiler, ISynchronizationContext context)
        {
            switch (Value)
            {
                case int id:
                    program.AddVariableBlockToCode(id, Block);
                    break;
                case null:
                    program.AddFunctionalBlockToCode(Block);
                    break;
                case byte[] bytes:
                    program.AddFunctionalBlockToCode(Block);
                    program.AddConstantBlockToCode(bytes);
                    break;
                default:
                    program.AddFunctionalBlockToCode(Block);
                    program.AddConstantBlockToCode(BitConverter.GetBytes(Convert.ToInt32(Value)));
                    break;
            }
        }

        public void SimulationInput(ProgramCode program, ICompiler compiler, ISynchronizationContext context)
        {
        }

        public void SimulationOutput(ProgramCode program, ICompiler compiler, ISynchronizationContext context)
        {
        }

        public override string ToString() => $"{Block} {Value}";
    }
}
