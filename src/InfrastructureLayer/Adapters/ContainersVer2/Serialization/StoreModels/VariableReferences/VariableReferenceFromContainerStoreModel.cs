/*
 * Stores a reference that binds a variable to a parameter inside a device container. It holds the
 * device instance id, the reference action as an int, the parameter type size, the linked
 * parameter model and the inherited bound variable id. From flattens a
 * VariableReferenceFromContainerSnapshotVer2 and nests the linked parameter through its own store
 * model. The create method reverses this.
 */
using System;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using Owen.ExternalInterfaces;
using Owen.ProgrammableRelay;
namespace ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.Serialization.StoreModels.VariableReferences
{
    public class VariableReferenceFromContainerStoreModel : BaseExternalVariableReferenceStoreModel
    {
        public Guid DeviceInstanceId { get; init; }

        public int ReferenceAction { get; init; }

        public int ParameterTypeSize { get; init; }

        public ParameterThatLinkedWithVariableStoreModel ParameterThatLinkedWithVariableModel { get; init; }

        /// <summary>
        /// Constant 1 tells this reference apart from the master Modbus reference, which returns 2.
        /// </summary>
        public override int Discriminator => 1;

        internal static VariableReferenceFromContainerStoreModel From(VariableReferenceFromContainerSnapshotVer2 snapshot)
            => new()
            {
                DeviceInstanceId = snapshot.DeviceInstanceId,
                ReferenceAction = (int)snapshot.ReferenceAction,
                BindingVariableUniqueId = snapshot.BindingVariableUniqueId,
                ParameterTypeSize = snapshot.ParameterTypeSize,
                ParameterThatLinkedWithVariableModel = ParameterThatLinkedWithVariableStoreModel.From(
                    snapshot.ParameterSnapshot),
            };

        /// <summary>
        /// The constructor order is device id, bound variable id, type size, action, then
        /// parameter. The two Guids are adjacent, so swapping them would still compile. The action
        /// int is restored with Enum.ToObject.
        /// </summary>
        public VariableReferenceFromContainerSnapshotVer2 CreateVariableReferenceFromContainerSnapshot()
            => new(DeviceInstanceId, BindingVariableUniqueId, ParameterTypeSize,
                (ReferenceAction)Enum.ToObject(typeof(ReferenceAction), ReferenceAction),
                ParameterThatLinkedWithVariableModel.CreateParameterThatLinkedWithVariableSnapshot());
    }
}
