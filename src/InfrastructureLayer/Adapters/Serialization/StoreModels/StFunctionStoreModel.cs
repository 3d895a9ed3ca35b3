using System;
using System.Linq;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.ST;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels
{
    /// <summary>
    /// Stored ST function: its signature as parallel arrays of input names and types, its source
    /// and the id of its last change.
    /// </summary>
    public sealed class StFunctionStoreModel
    {
        public Guid FunctionId { get; init; }

        public string Name { get; init; }

        public string[] InputNames { get; init; }

        public VariableType[] InputDataTypes { get; init; }

        public VariableType OutputDataType { get; init; }

        public string SourceCode { get; init; }

        public Guid LastModificationId { get; init; }

        internal static StFunctionStoreModel From(FunctionSnapshot snapshot) => new()
        {
            FunctionId = snapshot.Id,
            Name = snapshot.Name,
            InputNames = snapshot.InputNames,
            InputDataTypes = snapshot.InputDataTypes,
            OutputDataType = snapshot.OutputDataType,
            SourceCode = snapshot.SourceCode,
            LastModificationId = snapshot.LastModificationId,
        };

        internal FunctionSnapshot CreateFunctionSnapshot()
        {
            // Names and types are paired by index, as the snapshot keeps them.
            var inputs = InputNames.Zip(InputDataTypes, (name, type) => new FunctionInput(name, type)).ToArray();
            return new FunctionSnapshot(FunctionId, inputs, new FunctionOutput(OutputDataType), Name, SourceCode, LastModificationId);
        }
    }
}
