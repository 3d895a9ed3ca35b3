/*
 * Converts macro metadata to and from a serializable form that keeps the component's image. From
 * takes a snapshot of the component data and maps the inputs and outputs into store-model arrays.
 * CreateMacroMetaData reverses this and rebuilds each input and output from its own store model.
 */
using ProgramRelayFBD.DomainLayer.Entities.Elements;
using ProgramRelayFBD.DomainLayer.Macroes;
using System.Linq;
using ProgramRelayFBD.DomainLayer.Entities;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Macros
{
    public class LibraryMacroMetaDataStoreModel
    {
        public ComponentMetaDataWithImageStoreModel ComponentMetaData { get; init; }
        public bool HasPassword { get; init; }
        public MetaDataInputStoreModel[] MetaDataInputs { get; init; }
        public MetaDataOutputStoreModel[] MetaDataOutputs { get; init; }


        internal static LibraryMacroMetaDataStoreModel From(MacroMetaData model) => new()
        {
            ComponentMetaData = ComponentMetaDataWithImageStoreModel.From(model.CreateSnapshot()),
            HasPassword = model.Password,
            MetaDataInputs = model.Inputs.Select(MetaDataInputStoreModel.From).ToArray(),
            MetaDataOutputs = model.Outputs.Select(MetaDataOutputStoreModel.From).ToArray()
        };

        /// <summary>
        /// The stored dates are long values read back with DateTime.FromBinary, which keeps the
        /// DateTimeKind they were saved with. The creation date goes both to the constructor and to
        /// the CreationDateTime initializer. The initializer runs after the constructor, so its
        /// value is the one that stays.
        /// </summary>
        public MacroMetaData CreateMacroMetaData() => new(ComponentMetaData.Image, ComponentMetaData.Tags, System.DateTime.FromBinary(ComponentMetaData.CreationDateTime), System.DateTime.FromBinary(ComponentMetaData.ModificationDateTime), MetaDataInputs.Select(item => item.CreateMetaDataInput()), MetaDataOutputs.Select(item => item.CreateMetaDataOutput()))
        {
            Author = ComponentMetaData.Author,
            CreationDateTime = System.DateTime.FromBinary(ComponentMetaData.CreationDateTime),
            Description = ComponentMetaData.Description,
            GroupName = ComponentMetaData.GroupName,
            ModificationId = ComponentMetaData.ModificationId,
            Name = ComponentMetaData.Name,
            UniqueId = ComponentMetaData.UniqueId,
            Password = HasPassword
        };
    }
}
