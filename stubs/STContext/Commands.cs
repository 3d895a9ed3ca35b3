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

    /// <summary>
    /// Asks the add-on for a new function; it returns the function and its editor.
    /// </summary>
    public sealed class CreateFunctionCommand : Command
    {
    }

    /// <summary>
    /// Hands the add-on the functions of a project that was opened, in place of those it held.
    /// </summary>
    public sealed class InitializeFunctionsCommand : Command
    {
        public InitializeFunctionsCommand(Function[] functions)
        {
            Functions = functions;
        }

        public Function[] Functions { get; }
    }

    /// <summary>
    /// Opens the function in the add-on's editor.
    /// </summary>
    public sealed class EditFunctionCommand : Command
    {
        public EditFunctionCommand(Function function)
        {
            Function = function;
        }

        public Function Function { get; }
    }

    /// <summary>
    /// Compiles every function, for the device whose stack cells have the size given.
    /// </summary>
    public sealed class CompileFunctionsCommand : Command
    {
        public CompileFunctionsCommand(int stackCellSize)
        {
            StackCellSize = stackCellSize;
        }

        public int StackCellSize { get; }
    }

    /// <summary>
    /// Asks for the places that call the function and keeps them followed until
    /// <see cref="EndObserveFunctionUsagesCommand"/>.
    /// </summary>
    public sealed class BeginObserveFunctionUsagesCommand : Command
    {
        public BeginObserveFunctionUsagesCommand(Guid functionUId)
        {
            FunctionUId = functionUId;
        }

        public Guid FunctionUId { get; }
    }

    /// <summary>
    /// Takes back the last change made in the function's editor.
    /// </summary>
    public sealed class UndoCommand : Command
    {
        public UndoCommand(Guid functionId)
        {
            FunctionId = functionId;
        }

        public Guid FunctionId { get; }
    }

    /// <summary>
    /// Makes again the last change taken back in the function's editor.
    /// </summary>
    public sealed class RedoCommand : Command
    {
        public RedoCommand(Guid functionId)
        {
            FunctionId = functionId;
        }

        public Guid FunctionId { get; }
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

    /// <summary>
    /// A function made by the add-on and the editor it is shown in.
    /// </summary>
    public sealed class CreateFunctionResult : CommandResult
    {
        public CreateFunctionResult(Function function, object editor)
        {
            Function = function;
            Editor = editor;
        }

        public Function Function { get; }

        public object Editor { get; }
    }

    /// <summary>
    /// The editor the function is shown in.
    /// </summary>
    public sealed class EditFunctionResult : CommandResult
    {
        public EditFunctionResult(object editor)
        {
            Editor = editor;
        }

        public object Editor { get; }
    }

    /// <summary>
    /// The code compiled from each function.
    /// </summary>
    public sealed class CompileFunctionsResult : CommandResult
    {
        public CompileFunctionsResult(CompiledFunction[] functions)
        {
            Functions = functions;
        }

        public CompiledFunction[] Functions { get; }
    }
}
