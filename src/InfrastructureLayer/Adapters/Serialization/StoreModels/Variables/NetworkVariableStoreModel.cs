/*
 * Converts a network variable snapshot to its stored form and back. It keeps the common variable
 * part in VariableStoreModel, keeps the linked model's Guid, and stores the VariableType as an
 * integer.
 */
using System;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.VariableDescriptors;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Variables
{
    /// <summary>
    /// Stored network variable of the device: the network variable model it stands for and its data type.
    /// </summary>
    public class NetworkVariableStoreModel : BaseVariableStoreModel
    {
        public VariableStoreModel VariableModel { get; init; } = null!;

        /// <summary>
        /// Copied unchanged in both directions, so the link to the model survives a save and load.
        /// </summary>
        public Guid VariableModelUId { get; init; }

        public int DataType { get; init; }

        public override int Discriminator => (int)VariableDiscriminator.NetworkVariable;

        internal static NetworkVariableStoreModel From(NetworkVariableSnapshot snapshot) => new()
        {
            VariableModel = VariableStoreModel.From(snapshot.VariableSnapshot),
            VariableModelUId = snapshot.VariableModelUId,
            DataType = (int)snapshot.DataType
        };

        /// <summary>
        /// An integer that is not defined in VariableType loads as an undefined value rather than
        /// failing.
        /// </summary>
        public NetworkVariableSnapshot CreateNetworkVariableSnapshot() => new(VariableModel.CreateVariableSnapshot(), VariableModelUId,
            (VariableType)Enum.ToObject(typeof(VariableType), DataType));
    }
}
