/*
 * Stores one macro input with its name, its variable type as an integer and its description text,
 * and rebuilds the domain input from them.
 */
using ProgramRelayFBD.DomainLayer.Entities.Elements;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Macros
{
    public class MetaDataInputStoreModel
    {
        public string Name { get; init; }
        public int DataType { get; init; }
        public string Description { get; init; }

        /// <summary>
        /// Description.Value is cast directly to string. A non-string value throws
        /// InvalidCastException, and null passes through as null.
        /// </summary>
        internal static MetaDataInputStoreModel From(MacroMetaDataInput model) => new()
        {
            Name = model.InputName,
            DataType = (int)model.InputType,
            Description = (string)model.Description.Value
        };

        /// <summary>
        /// Enum.ToObject does not check that the stored integer is a defined VariableType member,
        /// so unknown numbers pass through unchanged.
        /// </summary>
        public MacroMetaDataInput CreateMetaDataInput() => new(Name, (Owen.ProgrammableRelay.VariableType)Enum.ToObject(typeof(Owen.ProgrammableRelay.VariableType), DataType), Description);
    }
}
