/*
 * Stores a macro placed on the scheme and rebuilds an ElementMacroSnapshot from it. The stored
 * data is the block data, the macro's id, its property array and the optional id of its last
 * update. The block and the properties convert through their own store models, and the ids copy
 * across unchanged.
 */
using ProgramRelayFBD.Macroes;
using System;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Elements
{
    public class ElementMacroStoreModel : BaseElementStoreModel
    {
        public ElementBlockStoreModel ElementBlockModel { get; init; }
        public Guid MacroUniqueId { get; init; }
        public ArrayPropertyStoreModel Properties { get; init; }
        /// <summary>
        /// A null value is kept as null in both directions.
        /// </summary>
        public Guid? LastUpdatingId { get; init; }
        public override int Discriminator => 37;

        internal static ElementMacroStoreModel From(ElementMacroSnapshot snapshot) => new ElementMacroStoreModel()
        {
            ElementBlockModel = ElementBlockStoreModel.From(snapshot.ElementBlockSnapshot),
            MacroUniqueId = snapshot.MacroUniqueId,
            Properties = ArrayPropertyStoreModel.From(snapshot.Properties),
            LastUpdatingId = snapshot.LastUpdatingId
        };

        public ElementMacroSnapshot CreateElementMacroSnapshot() => new(
            ElementBlockModel.CreateElementSnapshot(),
            MacroUniqueId, 
            Properties.CreateArrayPropertySnapshot(),
            LastUpdatingId);
    }
}
