// Stand-in for the structured-text add-on's commands and their results (STContext.Messages.Commands, .CommandResults).
using CommandProcessor;
using STContext.Messages;

namespace STContext.Messages.Commands
{
    public sealed class RemoveFunctionCommand : Command
    {
        public RemoveFunctionCommand(Guid functionUId)
        {
            FunctionUId = functionUId;
        }

        public Guid FunctionUId { get; }
    }

    /// <summary>
    /// Asks for the places that call the function.
    /// </summary>
    public sealed class GetFunctionUsagesCommand : Command
    {
        public GetFunctionUsagesCommand(Guid functionUId)
        {
            FunctionUId = functionUId;
        }

        public Guid FunctionUId { get; }
    }

    /// <summary>
    /// Stops following the usages of the function.
    /// </summary>
    public sealed class EndObserveFunctionUsagesCommand : Command
    {
        public EndObserveFunctionUsagesCommand(Guid functionUId)
        {
            FunctionUId = functionUId;
        }

        public Guid FunctionUId { get; }
    }

    /// <summary>
    /// Runs the function once on the stack bytes given.
    /// </summary>
    public sealed class SimulateFunctionCommand : Command
    {
        public SimulateFunctionCommand(Guid functionUId, byte[] stack)
        {
            FunctionUId = functionUId;
            Stack = stack;
        }

        public Guid FunctionUId { get; }

        public byte[] Stack { get; }
    }

    /// <summary>
    /// Shows the usage in the editor that is given.
    /// </summary>
    public sealed class ShowFunctionUsageCommand : Command
    {
        public ShowFunctionUsageCommand(FunctionUsage usage, object editor)
        {
            Usage = usage;
            Editor = editor;
        }

        public FunctionUsage Usage { get; }

        public object Editor { get; }
    }
}

namespace STContext.Messages.CommandResults
{
    public sealed class GetFunctionUsagesResult : CommandResult
    {
        public GetFunctionUsagesResult(FunctionUsage[] usages)
        {
            Usages = usages;
        }

        public FunctionUsage[] Usages { get; }
    }

    /// <summary>
    /// The stack after the function ran.
    /// </summary>
    public sealed class SimulateFunctionResult : CommandResult
    {
        public SimulateFunctionResult(byte[] stack)
        {
            Stack = stack;
        }

        public byte[] Stack { get; }
    }
}
