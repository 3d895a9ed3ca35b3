/*
 * Converts macro metadata to and from a serializable form without an image. The component fields
 * come from a snapshot of the metadata, and the inputs and outputs are mapped element by element
 * into arrays. CreateMacroMetaData rebuilds the domain object from these parts.
 */
using ProgramRelayFBD.DomainLayer.Entities.Elements;
using ProgramRelayFBD.DomainLayer.Macroes;
using System.Linq;
using ProgramRelayFBD.DomainLayer.Entities;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Macros
{
    public class MacroMetaDataStoreModel
    {
        public ComponentMetaDataStoreModel ComponentMetaData { get; init; }
        public bool HasPassword { get; init; }
        public MetaDataInputStoreModel[] MetaDataInputs { get; init; }
        public MetaDataOutputStoreModel[] MetaDataOutputs { get; init; }


        internal static MacroMetaDataStoreModel From(MacroMetaData model) => new()
        {
            ComponentMetaData = ComponentMetaDataStoreModel.From(model.CreateSnapshot()),
            HasPassword = model.Password,
            MetaDataInputs = model.Inputs.Select(MetaDataInputStoreModel.From).ToArray(),
            MetaDataOutputs = model.Outputs.Select(MetaDataOutputStoreModel.From).ToArray()
        };


        /// <summary>
        /// Null is passed as the first constructor argument, where the library variant passes the
        /// stored image. Metadata read back through this model therefore has no image. Dates are
        /// decoded with DateTime.FromBinary. The CreationDateTime initializer runs after the
        /// constructor and overwrites the value the constructor received.
        /// </summary>
        public MacroMetaData CreateMacroMetaData() => new(null, ComponentMetaData.Tags, System.DateTime.FromBinary(ComponentMetaData.CreationDateTime), System.DateTime.FromBinary(ComponentMetaData.ModificationDateTime), MetaDataInputs.Select(item => item.CreateMetaDataInput()), MetaDataOutputs.Select(item => item.CreateMetaDataOutput()))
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
