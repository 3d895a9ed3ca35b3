/*
 * Stores one macro output with its name, its variable type as an integer and its description text,
 * and rebuilds the domain output from them.
 */
using ProgramRelayFBD.DomainLayer.Entities.Elements;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Macros
{
    public class MetaDataOutputStoreModel
    {
        public string Name { get; init; }
        public int DataType { get; init; }
        public string Description { get; init; }

        /// <summary>
        /// Description.Value is cast directly to string. A non-string value throws
        /// InvalidCastException, and null passes through as null.
        /// </summary>
        internal static MetaDataOutputStoreModel From(MacroMetaDataOutput model) => new()
        {
            Name = model.OutputName,
            DataType = (int)model.OutputType,
            Description = (string)model.Description.Value
        };

        /// <summary>
        /// Enum.ToObject does not check that the stored integer is a defined VariableType member,
        /// so unknown numbers are kept as they are.
        /// </summary>
        public MacroMetaDataOutput CreateMetaDataOutput() => new(Name, (Owen.ProgrammableRelay.VariableType)Enum.ToObject(typeof(Owen.ProgrammableRelay.VariableType), DataType), Description);
    }
}
