using System;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Elements;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels
{
    /// <summary>
    /// Stored form of an LD or ST block (its FbType tells which) with its variable index and the elements linked to it. Discriminator 32 is written to the file and picks this type on load.
    /// </summary>
    public class ElementLoadFbStoreModel : BaseElementStoreModel
    {
        public ElementStoreModel ElementModel { get; init; } = null!;

        public int FbVariableIndex { get; init; }

        public Guid[] ConnectedElements { get; init; } = null!;

        public override int Discriminator => 32;

        internal static ElementLoadFbStoreModel From(ElementLoadFbSnapshot snapshot) => new()
        {
            ElementModel = ElementStoreModel.From(snapshot.ElementSnapshot),
            FbVariableIndex = snapshot.FbVariableIndex,
            ConnectedElements = snapshot.ConnectedElements
        };

        public ElementLoadFbSnapshot CreateElementSnapshot() => new(ElementModel.CreateElementSnapshot(), FbVariableIndex, ConnectedElements);
    }
}
