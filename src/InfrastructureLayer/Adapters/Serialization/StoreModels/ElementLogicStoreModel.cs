using System;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements.Functions;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Elements;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels
{
    /// <summary>
    /// Stored form of a logic function with the default value of its pins. Discriminator 18 is written to the file and picks this type on load.
    /// </summary>
    public class ElementLogicStoreModel : BaseElementStoreModel
    {
        public ElementStoreModel ElementModel { get; init; } = null!;

        public object PinDefaultValue { get; init; }

        public int FbType { get; init; }

        public override int Discriminator => 18;

        internal static ElementLogicStoreModel From(ElementLogicSnapshot snapshot) => new()
        {
            ElementModel = ElementStoreModel.From(snapshot.ElementSnapshot),
            PinDefaultValue = snapshot.PinDefaultValue,
            FbType = (int)snapshot.FbType
        };

        public ElementLogicSnapshot CreateElementSnapshot() => new(ElementModel.CreateElementSnapshot(), PinDefaultValue, (FB)Enum.ToObject(typeof(FB), FbType));
    }
}
