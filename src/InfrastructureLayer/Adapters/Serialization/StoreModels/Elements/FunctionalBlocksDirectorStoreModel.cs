using System.Linq;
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

        public int[] InputDataTypes { get; init; } = null!;

        public string[] OutputNames { get; init; } = null!;

        public int[] OutputDataTypes { get; init; } = null!;

        internal static FunctionalBlocksDirectorStoreModel From(FunctionalBlocksDirectorSnapshot snapshot) => new()
        {
            InputNames = snapshot.InputNames,
            InputDataTypes = snapshot.InputDataTypes.Select(item => (int)item).ToArray(),
            OutputNames = snapshot.OutputNames,
            OutputDataTypes = snapshot.OutputDataTypes.Select(item => (int)item).ToArray()
        };

        /// <summary>
        /// Data types are kept as their integer values, like the other store models.
        /// </summary>
        public FunctionalBlocksDirectorSnapshot CreateFunctionalBlocksDirectorSnapshot() =>
            new(InputNames, InputDataTypes.Select(item => (VariableType)item).ToArray(),
                OutputNames, OutputDataTypes.Select(item => (VariableType)item).ToArray());
    }
}
