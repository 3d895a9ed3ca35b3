/*
 * Stores a device model as its unique id, an array of slave-mode variable models and an array of
 * difference models. From maps each variable snapshot through SlaveModeVariableStoreModel.From and
 * each difference through DeviceDifferencesTranslator.To. CreateDeviceSnapshot reverses this with
 * CreateVariableSnapshot and DeviceDifferencesTranslator.From.
 */
using System;
using System.Linq;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Model;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.Serialization.StoreModels.DeviceDifferences;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.ProjectSettings;
namespace ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.Serialization.StoreModels
{
    public class MainDeviceStoreModel : BaseProjectSettingStoreModel
    {
        public Guid UniqueId { get; init; }

        public SlaveModeVariableStoreModel[] VariableModels { get; init; }
        
        /// <summary>
        /// Typed as the abstract base so that differences of several kinds fit in one array, each
        /// identified by its own Discriminator.
        /// </summary>
        public BaseDeviceDifferencesStoreModel[] Differences { get; init; }

        /// <summary>
        /// Constant 1 identifies this project setting; MappingParametersStoreModel uses 3.
        /// </summary>
        public override int Discriminator => 1;

        internal static MainDeviceStoreModel From(DeviceModelSnapshot snapshot)
        {
            var data = new MainDeviceStoreModel
            {
                UniqueId = snapshot.UniqueId,
                VariableModels = snapshot
                    .VariableSnapshots
                    .Select(SlaveModeVariableStoreModel.From)
                    .ToArray(),
                Differences = snapshot
                    .Differences
                    .Select(DeviceDifferencesTranslator.To)
                    .ToArray()
            };
            return data;
        }

        /// <summary>
        /// Both Selects are passed lazily, so variables and differences are restored only when the
        /// snapshot enumerates them.
        /// </summary>
        public DeviceModelSnapshot CreateDeviceSnapshot()
            => new (UniqueId,
                VariableModels.Select(item => item.CreateVariableSnapshot()),
                Differences.Select(DeviceDifferencesTranslator.From));
    }
}
