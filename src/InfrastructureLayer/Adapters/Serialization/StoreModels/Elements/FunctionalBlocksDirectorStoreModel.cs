using Owen.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.ElementBuilders;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Elements
{
    /// <summary>
    /// Stored names and data types of the inputs and outputs of the blocks an ST function defines.
    /// </summary>
    public class FunctionalBlocksDirectorStoreModel
    {
        public string[] InputNames { get; init; } = null!;

        public VariableType[] InputDataTypes { get; init; } = null!;

        public string[] OutputNames { get; init; } = null!;

        public VariableType[] OutputDataTypes { get; init; } = null!;

        internal static FunctionalBlocksDirectorStoreModel From(FunctionalBlocksDirectorSnapshot snapshot) => new()
        {
            InputNames = snapshot.InputNames,
            InputDataTypes = snapshot.InputDataTypes,
            OutputNames = snapshot.OutputNames,
            OutputDataTypes = snapshot.OutputDataTypes
        };

        public FunctionalBlocksDirectorSnapshot CreateFunctionalBlocksDirectorSnapshot() =>
            new(InputNames, InputDataTypes, OutputNames, OutputDataTypes);
    }
}
