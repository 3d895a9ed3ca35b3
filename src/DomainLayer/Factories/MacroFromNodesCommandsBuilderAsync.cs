/*
 * Extension methods that chain steps on a Task of MacroFromNodesCommandsBuilder. AsAsync starts a
 * chain from a ready builder, and the first two RunAsync overloads apply an asynchronous or a
 * synchronous step and pass the builder on. The third overload ends the chain with a collection of
 * IReplaceLogicWithMacroCommand. Each step runs only after the previous task completes, and every
 * await goes through WithAggregatedExceptions.
 */
using ProgramRelayFBD.DomainLayer.Interfaces;
using System.Threading.Tasks;

namespace ProgramRelayFBD.DomainLayer.Factories;

public static class MacroFromNodesCommandsBuilderAsync
{
    public static async Task<MacroFromNodesCommandsBuilder> RunAsync(this Task<MacroFromNodesCommandsBuilder> task,
                                                                    Func<MacroFromNodesCommandsBuilder, Task<MacroFromNodesCommandsBuilder>> asyncCommand)
    {
        var builder = await task.WithAggregatedExceptions();
        return await asyncCommand(builder).WithAggregatedExceptions();
    }

    public static async Task<MacroFromNodesCommandsBuilder> RunAsync(this Task<MacroFromNodesCommandsBuilder> task,
                                                                     Func<MacroFromNodesCommandsBuilder, MacroFromNodesCommandsBuilder> command)
    {
        var builder = await task.WithAggregatedExceptions();
        // A synchronous step that throws does so inside this async method, so the exception
        // surfaces through the returned task.
        return command(builder);
    }

    public static async Task<ICollection<IReplaceLogicWithMacroCommand>> RunAsync(this Task<MacroFromNodesCommandsBuilder> task,
                                                                     Func<MacroFromNodesCommandsBuilder, Task<ICollection<IReplaceLogicWithMacroCommand>>> command)
    {
        var builder = await task.WithAggregatedExceptions();
        return await command(builder).WithAggregatedExceptions();
    }

    public static Task<MacroFromNodesCommandsBuilder> AsAsync(this MacroFromNodesCommandsBuilder builder)
    {
        return Task.FromResult(builder);
    }
}
