/*
 * Carries input and output names with their variable types as four arrays fixed at construction.
 * The arrays are kept by reference rather than copied, and their lengths are not compared with
 * each other.
 */
using Owen.ProgrammableRelay;

namespace ProgramRelayFBD.DomainLayer.ElementBuilders;

public sealed class FunctionalBlocksDirectorSnapshot
{
    public string[] InputNames { get; }
    public VariableType[] InputDataTypes { get; }
    public string[] OutputNames { get; }
    public VariableType[] OutputDataTypes { get; }

    public FunctionalBlocksDirectorSnapshot(string[] inputNames,
                                            VariableType[] inputDataTypes,
                                            string[] outputNames,
                                            VariableType[] outputDataTypes)
    {
        InputNames = inputNames;
        InputDataTypes = inputDataTypes;
        OutputNames = outputNames;
        OutputDataTypes = outputDataTypes;
    }
}
