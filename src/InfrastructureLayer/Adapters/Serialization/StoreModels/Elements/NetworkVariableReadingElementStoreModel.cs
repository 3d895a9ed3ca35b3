/*
 * Stores an element that reads a network variable: its element data, the variable's id, the ids of
 * connected elements and a default value. It rebuilds an ElementNetReadingSnapshot from them.
 */
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements.Variables;
using System;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Elements
{
    public class NetworkVariableReadingElementStoreModel : BaseElementStoreModel
    {
        public ElementStoreModel ElementModel { get; init; }
        public Guid VariableInfoUId { get; init; }
        public int DataType { get; init; }
        /// <summary>
        /// The array reference passes between the snapshot and the model unchanged, in both
        /// directions.
        /// </summary>
        public Guid[] ConnectedElements { get; init; }
        /// <summary>
        /// Typed as object, so the form of this value after storage depends on how the serializer
        /// writes and reads an untyped value.
        /// </summary>
        public object DefaultValue { get; init; }
        public override int Discriminator => 33;

        internal static NetworkVariableReadingElementStoreModel From(ElementNetReadingSnapshot snapshot) => new NetworkVariableReadingElementStoreModel()
        {
            ElementModel = ElementStoreModel.From(snapshot.ElementSnapshot),
            VariableInfoUId = snapshot.VariableInfoUId,
            ConnectedElements = snapshot.ConnectedElements,
            DefaultValue = snapshot.DefaultValue
        };
        public ElementNetReadingSnapshot CreateElementSnapshot() => new (
            ElementModel.CreateElementSnapshot(),
            VariableInfoUId,
            ConnectedElements,
            DefaultValue);
    }
}
