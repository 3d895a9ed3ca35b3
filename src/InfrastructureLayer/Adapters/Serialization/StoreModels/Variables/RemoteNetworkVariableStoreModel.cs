/*
 * Flattens a remote variable snapshot for storage. Its nested NetworkVariableSnapshot is split
 * into the variable part, the model Guid and the data type, which are stored beside the device
 * group name. CreateRemoteVariableSnapshot nests them again in the same order.
 */
using System;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.VariableDescriptors;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Variables
{
    /// <summary>
    /// Stored variable of a remote device on the network, with the group name of that device.
    /// </summary>
    public class RemoteNetworkVariableStoreModel : BaseVariableStoreModel
    {
        public VariableStoreModel VariableModel { get; init; } = null!;

        public Guid VariableModelUId { get; init; }

        public int DataType { get; init; }

        public string DeviceGroupName { get; init; } = null!;

        public override int Discriminator => (int)VariableDiscriminator.RemoteVariable;

        /// <summary>
        /// The same three fields as NetworkVariableStoreModel are read here from the inner network
        /// snapshot rather than stored as a nested model.
        /// </summary>
        internal static RemoteNetworkVariableStoreModel From(RemoteVariableSnapshot snapshot) => new()
        {
            VariableModel = VariableStoreModel.From(snapshot.NetworkVariableSnapshot.VariableSnapshot),
            VariableModelUId = snapshot.NetworkVariableSnapshot.VariableModelUId,
            DataType = (int)snapshot.NetworkVariableSnapshot.DataType,
            DeviceGroupName = snapshot.DeviceGroupName
        };

        /// <summary>
        /// DataType goes back through Enum.ToObject, so an unknown number stays an undefined
        /// VariableType.
        /// </summary>
        public RemoteVariableSnapshot CreateRemoteVariableSnapshot() => new(new NetworkVariableSnapshot(VariableModel.CreateVariableSnapshot(),
            VariableModelUId, (VariableType)Enum.ToObject(typeof(VariableType), DataType)), DeviceGroupName);
    }
}
