/*
 * Keeps a service variable as its common variable part plus the fields of its description,
 * flattened into plain properties; From copies them out of the snapshot, and
 * CreateServiceVariableSnapshot rebuilds both snapshots from them.
 */
using System;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.Models;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Variables
{
    /// <summary>
    /// Stored service variable of the device, with the description the device gives of it.
    /// </summary>
    public class ServiceVariableStoreModel : BaseVariableStoreModel
    {
        public VariableStoreModel VariableModel { get; init; } = null!;

        public string Name { get; init; } = null!;

        public string DisplayName { get; init; } = null!;

        /// <summary>
        /// The variable type is stored as its integer value; on load, Enum.ToObject turns any
        /// stored number back into a VariableType, even one with no named member.
        /// </summary>
        public int DataType { get; init; }

        public bool IsReadOnly { get; init; }

        public string VariableGetter { get; init; } = null!;

        public override int Discriminator => (int)VariableDiscriminator.ServiceVariable;

        internal static ServiceVariableStoreModel From(ServiceVariableSnapshot snapshot) => new()
        {
            VariableModel = VariableStoreModel.From(snapshot.VariableSnapshot),
            Name = snapshot.DescriptionSnapshot.Name,
            DisplayName = snapshot.DescriptionSnapshot.DisplayName,
            DataType = (int)snapshot.DescriptionSnapshot.Type,
            IsReadOnly = snapshot.DescriptionSnapshot.IsReadOnly,
            VariableGetter = snapshot.DescriptionSnapshot.VariableGetter
        };

        /// <summary>
        /// The description fields are passed by position, so their order here must match the order
        /// the description snapshot's constructor takes.
        /// </summary>
        public ServiceVariableSnapshot CreateServiceVariableSnapshot() => new(VariableModel.CreateVariableSnapshot(),
            new VariableDescriptionSnapshot(Name, DisplayName, (VariableType)Enum.ToObject(typeof(VariableType), DataType), IsReadOnly, VariableGetter));
    }
}
