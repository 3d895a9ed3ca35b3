/*
 * Stores an element that writes a network variable: its element data, the variable's id, the store
 * mode and a tolerance. It rebuilds an ElementNetWritingSnapshot from them.
 */
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements.Variables;
using System;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Elements
{
    public class NetworkVariableWritingElementStoreModel : BaseElementStoreModel
    {
        public ElementStoreModel ElementModel { get; init; }
        public Guid VariableInfoUId { get; init; }
        /// <summary>
        /// Holds the StoreMode enum as its integer. The rebuild maps it back with Enum.ToObject and
        /// writes this.StoreMode to reach the property, since the enum type and the property share
        /// the name.
        /// </summary>
        public int StoreMode { get; init; }
        public float Tolerance { get; init; }
        public override int Discriminator => 34;

        internal static NetworkVariableWritingElementStoreModel From(ElementNetWritingSnapshot snapshot) => new NetworkVariableWritingElementStoreModel()
        {
            ElementModel = ElementStoreModel.From(snapshot.ElementSnapshot),
            VariableInfoUId = snapshot.VariableInfoUId,
            StoreMode = (int)snapshot.StoreMode,
            Tolerance = snapshot.Tolerance
        };

        public ElementNetWritingSnapshot CreateElementSnapshot() => new(
            ElementModel.CreateElementSnapshot(),
            VariableInfoUId,
            (StoreMode)Enum.ToObject(typeof(StoreMode), this.StoreMode),
            Tolerance);
    }
}
