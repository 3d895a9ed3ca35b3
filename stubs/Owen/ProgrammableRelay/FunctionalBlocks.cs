// Stand-in for the maker's framework: the memory layout of the blocks that keep state, the timers' instance builders and the simulator's native sizes (Owen.ProgrammableRelay).
namespace Owen.ProgrammableRelay
{
    /// <summary>The fields of the memory of a block with state, in their order.</summary>
    public class FunctionalBlockTemplate
    {
        public FunctionalBlockTemplate(FB block, params VariableTemplate[] variables)
        {
            Block = block;
            Variables = variables;
        }

        public FB Block { get; }

        public VariableTemplate[] Variables { get; }
    }

    /// <summary>The blocks with state and the fields of their memory; other blocks have none.</summary>
    public static class FunctionalBlocks
    {
        private static readonly Dictionary<FB, FunctionalBlockTemplate> Templates = new();

        static FunctionalBlocks()
        {
            // Presets where the editor reads and writes them: the count of CT and the time (ms) of a timer at 0, the count of the
            // up/down counter at 3, after its reset value; counters keep their inputs of the last cycle at 1 and their count at 2.
            Add(new[] { FB.CTC }, ("PV", VariableType.Int), ("PREV", VariableType.Int), ("CV", VariableType.Int));
            Add(new[] { FB.CTCFB }, ("RV", VariableType.Int), ("PREV", VariableType.Int), ("CV", VariableType.Int), ("PV", VariableType.Int));
            Add(new[] { FB.TimerPuls, FB.TimerOn, FB.TOF }, ("PT", VariableType.Int), ("ET", VariableType.Int), ("Q", VariableType.Bool));
            Add(new[] { FB.BLINK }, ("TON", VariableType.Int), ("TOFF", VariableType.Int), ("ET", VariableType.Int), ("Q", VariableType.Bool));
            Add(new[] { FB.TriggerRs, FB.TriggerSr }, ("Q", VariableType.Bool));
            Add(new[] { FB.RTrigger, FB.FTrigger, FB.DTRIG }, ("PREV", VariableType.Bool), ("Q", VariableType.Bool));
            Add(new[] { FB.PID }, ("SP", VariableType.Float), ("PV", VariableType.Float), ("KP", VariableType.Float), ("TI", VariableType.Float),
                ("TD", VariableType.Float), ("OUT", VariableType.Float), ("INTEGRAL", VariableType.Float), ("PREV_ERROR", VariableType.Float));
        }

        /// <summary>The block's template; a block without state has one with no fields.</summary>
        public static FunctionalBlockTemplate GetBlock(FB block) =>
            Templates.TryGetValue(block, out var template) ? template : new FunctionalBlockTemplate(block);

        private static void Add(FB[] blocks, params (string Name, VariableType Type)[] fields)
        {
            foreach (var block in blocks)
                Templates[block] = new FunctionalBlockTemplate(block,
                    fields.Select(item => new VariableTemplate { Name = item.Name, ValueType = item.Type, StorageType = StorageType.Static }).ToArray());
        }
    }

    /// <summary>Builds the instance of an on-delay timer apart from its code.</summary>
    public static class TonBuilder
    {
        /// <summary>The element's timer instance with its preset: with shared data the one the program's code uses, otherwise a new one.</summary>
        public static FunctionalBlockInstance CreateAlternateBlock(ProgramCode program, bool isShareData, IBuilderContract element) =>
            Compiling.BuilderFactory.CreateAlternateBlock(program, isShareData, element, FB.TimerOn);
    }

    /// <summary>Builds the instance of an off-delay timer apart from its code.</summary>
    public static class TofBuilder
    {
        /// <summary>The element's timer instance with its preset: with shared data the one the program's code uses, otherwise a new one.</summary>
        public static FunctionalBlockInstance CreateAlternateBlock(ProgramCode program, bool isShareData, IBuilderContract element) =>
            Compiling.BuilderFactory.CreateAlternateBlock(program, isShareData, element, FB.TOF);
    }

    /// <summary>Builds the instance of a pulse timer apart from its code.</summary>
    public static class TpBuilder
    {
        /// <summary>The element's timer instance with its preset: with shared data the one the program's code uses, otherwise a new one.</summary>
        public static FunctionalBlockInstance CreateAlternateBlock(ProgramCode program, bool isShareData, IBuilderContract element) =>
            Compiling.BuilderFactory.CreateAlternateBlock(program, isShareData, element, FB.TimerPuls);
    }

    /// <summary>Sizes of what the simulator keeps for blocks it runs natively.</summary>
    public static class Native
    {
        /// <summary>Bytes of the simulated state of a PID with a valve: eight 32-bit values (the PID's fields and the valve's position and timer).</summary>
        public static int GetSimulatePidValveInstanceSize() => 8 * 4;

        /// <summary>Bytes of the simulated state of a PID: its eight fields of 32 bits.</summary>
        public static int GetSimulatePidInstanceSize() => FunctionalBlocks.GetBlock(FB.PID).Variables.Length * 4;
    }

    /// <summary>Alignment of addresses in the device's memory.</summary>
    public static class MemoryAlignment
    {
        /// <summary>Bytes to add to <paramref name="address"/> to reach a multiple of <paramref name="alignment"/>.</summary>
        public static int GetPadding(this int address, int alignment) =>
            alignment <= 1 ? 0 : (alignment - address % alignment) % alignment;

        /// <summary>Bytes to add to <paramref name="address"/> before a value of <paramref name="size"/> bytes: values align to their size, at most to <paramref name="alignment"/>.</summary>
        public static int GetPadding(this int address, int size, int alignment) =>
            address.GetPadding(Math.Max(1, Math.Min(size, alignment)));
    }
}
