/*
 * Wraps the whole set of mapping parameters as a project setting with discriminator 3. From reads
 * the domain model's snapshots and stores each one as a per-parameter store model.
 * CreateMappingParameterModel builds a new domain model from the snapshots those store models
 * recreate.
 */
using System.Linq;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Model;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.ProjectSettings;
namespace ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.Serialization.StoreModels
{
    public class MappingParametersStoreModel : BaseProjectSettingStoreModel
    {
        public MappingParameterStoreModel[] ParameterModels { get; init; }

        public override int Discriminator => 3;

        /// <summary>
        /// The domain type is fully qualified because this namespace also holds a
        /// MappingParameterStoreModel, the per-parameter store type.
        /// </summary>
        internal static MappingParametersStoreModel From(ProgramRelayFBD.DomainLayer.ContainersVer2.Model.MappingParameterStoreModel model)
            => new ()
            {
                ParameterModels = model.GetSnapshots()
                    .Select(MappingParameterStoreModel.From)
                    .ToArray(),
            };

        public ProgramRelayFBD.DomainLayer.ContainersVer2.Model.MappingParameterStoreModel CreateMappingParameterModel()
            => new (ParameterModels.Select(item => item.CreateMappingParameterSnapshot()));
    }
}
