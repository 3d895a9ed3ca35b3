/*
 * Turns a Function into a MacroBlocksDirector built on the shared ElementBuilder, describing one
 * input per function input and a single output.
 */
using Owen.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.ST;
using ProgramRelayFBD.Factories;
using ProgramRelayFBD.Factories.ElementBuilders;

namespace ProgramRelayFBD.DomainLayer.ElementBuilders;

internal sealed class StFunctionElementDirectorFactory
{
    public static ElementBaseDirector Create(Function function) =>
        new MacroBlocksDirector(
            ElementBuilder.Instance,
            GetInputDescriptors(function.GetInputs()),
            GetOutputDescriptors(function.Output));

    private static IEnumerable<Tuple<string, VariableType>> GetOutputDescriptors(FunctionOutput output)
    {
        // The function always gets exactly one output, named Q and typed by the function's output
        // data type.
        yield return new("Q", output.DataType);
    }

    private static IEnumerable<InputDescription> GetInputDescriptors(IEnumerable<FunctionInput> inputs)
    {
        // Each input keeps its own name and data type; the three remaining arguments are the same
        // for every input.
        return inputs.Select(item => new InputDescription(item.Name, item.DataType,
                                                          true, null, false));
    }
}
