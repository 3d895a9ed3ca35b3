/*
 * Stores a bare VariableType as its integer under Discriminator 9, and turns it back into the enum
 * itself rather than into a property object.
 */
using System;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Elements;
using Owen.ProgrammableRelay;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Macros
{

    public class VariableTypePropertyStoreModel : BaseMacroPropertyStoreModel
    {
        public int DataType { get; init; }
        public override int Discriminator => 9;

        internal static VariableTypePropertyStoreModel From(VariableType variableType) => new VariableTypePropertyStoreModel()
        {
            DataType = (int)variableType
        };

        /// <summary>
        /// Enum.ToObject also accepts numbers that have no named member.
        /// </summary>
        public VariableType CreateVariableType() => (VariableType)Enum.ToObject(typeof(VariableType), DataType);
    }
}
