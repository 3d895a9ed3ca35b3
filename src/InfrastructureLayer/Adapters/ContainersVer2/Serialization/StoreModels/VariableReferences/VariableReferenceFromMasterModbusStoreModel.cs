/*
 * Stores a reference binding a variable to a remote variable model: the remote model id, the bound
 * variable id inherited from the base, and the reference action as an int.
 */
using System;
using ProgramRelayFBD.DomainLayer.ContainersVer2.References;
using Owen.ExternalInterfaces;
using Owen.ProgrammableRelay;
namespace ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.Serialization.StoreModels.VariableReferences
{
    public class VariableReferenceFromMasterModbusStoreModel : BaseExternalVariableReferenceStoreModel
    {
        public Guid RemoteVariableModelUId { get; init; }

        public int ReferenceAction { get; init; }

        public override int Discriminator => 2;

        /// <summary>
        /// Reads the snapshot's Action, BindingVariableUId and RemoteVariableModelUId; the action
        /// enum is cast to int for storage.
        /// </summary>
        internal static VariableReferenceFromMasterModbusStoreModel From(VariableReferenceFromMasterModbusSnapshot snapshot)
            => new ()
            {
                ReferenceAction = (int)snapshot.Action,
                BindingVariableUniqueId = snapshot.BindingVariableUId,
                RemoteVariableModelUId = snapshot.RemoteVariableModelUId
            };
        
        /// <summary>
        /// The constructor takes the remote model id before the bound variable id; both are Guids,
        /// so swapping them would still compile. The action comes back through Enum.ToObject, which
        /// keeps an unmatched int.
        /// </summary>
        public VariableReferenceFromMasterModbusSnapshot CreateReferenceFromMasterModbusSnapshot()
            => new (RemoteVariableModelUId,
                BindingVariableUniqueId,
                (ReferenceAction) Enum.ToObject(typeof(ReferenceAction), ReferenceAction));
    }
}
