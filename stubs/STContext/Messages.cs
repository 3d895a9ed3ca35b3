// Stand-in for the structured-text add-on's message contract (STContext.Messages): the functions it edits and compiles.
namespace STContext.Messages
{
    /// <summary>
    /// Data types of a function's inputs and output.
    /// </summary>
    public enum DataType
    {
        Bool,
        Real,
        Dword
    }

    public sealed class Input
    {
        public Input(DataType type, string name)
        {
            Type = type;
            Name = name;
        }

        public DataType Type { get; }

        public string Name { get; }
    }

    public sealed class Output
    {
        public Output(DataType type)
        {
            Type = type;
        }

        public DataType Type { get; }
    }

    /// <summary>
    /// A structured-text function: its signature and source.
    /// </summary>
    public sealed class Function
    {
        public Function(Guid id, Input[] inputs, Output output, string name, string sourceCode)
        {
            Id = id;
            Inputs = inputs;
            Output = output;
            Name = name;
            SourceCode = sourceCode;
        }

        public Guid Id { get; }

        public Input[] Inputs { get; }

        public Output Output { get; }

        public string Name { get; }

        public string SourceCode { get; }
    }

    /// <summary>
    /// The code compiled from a function.
    /// </summary>
    public sealed class CompiledFunction
    {
        public CompiledFunction(Guid functionId, byte[] pCode, int programNetIndex, int usedStackDepth)
        {
            FunctionId = functionId;
            PCode = pCode;
            ProgramNetIndex = programNetIndex;
            UsedStackDepth = usedStackDepth;
        }

        public Guid FunctionId { get; }

        public byte[] PCode { get; }

        public int ProgramNetIndex { get; }

        public int UsedStackDepth { get; }
    }

    /// <summary>
    /// Where one function is called in the source of another.
    /// </summary>
    public sealed class FunctionUsage
    {
        public FunctionUsage(Guid functionUId, int lineNumber, int linePosition, string text, int length)
        {
            FunctionUId = functionUId;
            LineNumber = lineNumber;
            LinePosition = linePosition;
            Text = text;
            Length = length;
        }

        public Guid FunctionUId { get; }

        public int LineNumber { get; }

        public int LinePosition { get; }

        public string Text { get; }

        public int Length { get; }
    }
}
