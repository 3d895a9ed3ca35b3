/*
 * Converts a memory variable snapshot to its stored form and back. The common variable part goes
 * through VariableStoreModel, the name and retain flag are copied, and the VariableType is stored
 * as an integer.
 */
using System;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.VariableDescriptors;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Variables
{
    /// <summary>
    /// Stored variable of the device's memory: name, retain flag and data type.
    /// </summary>
    public class RamVariableStoreModel : BaseVariableStoreModel
    {
        public VariableStoreModel VariableModel { get; init; } = null!;

        public string Name { get; init; } = null!;

        public bool IsRetain { get; init; }

        public int DataType { get; init; }

        public override int Discriminator => (int)VariableDiscriminator.RamVariable;

        /// <summary>
        /// From takes a StandardVariableSnapshot and CreateStandardVariableSnapshot gives one back,
        /// so this store type serves that snapshot under the RamVariable discriminator.
        /// </summary>
        internal static RamVariableStoreModel From(StandardVariableSnapshot snapshot) => new()
        {
            VariableModel = VariableStoreModel.From(snapshot.VariableSnapshot),
            Name = snapshot.Name,
            IsRetain = snapshot.IsRetain,
            DataType = (int)snapshot.DataType
        };

        /// <summary>
        /// DataType returns through Enum.ToObject, so a number outside VariableType becomes an
        /// undefined value instead of an error.
        /// </summary>
        public StandardVariableSnapshot CreateStandardVariableSnapshot() => new(VariableModel.CreateVariableSnapshot(), Name, IsRetain,
            (VariableType)Enum.ToObject(typeof(VariableType), DataType));
    }
}
