using System;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Model;
using Owen.ProgrammableRelay;
namespace ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.Serialization.StoreModels
{
    /// <summary>
    /// Stores one slave-mode variable as its id, name, register, comment, data type as an int, and
    /// owner device id. From copies these from a SlaveModeVariableSnapshot.
    /// </summary>
    public class SlaveModeVariableStoreModel
    {
        public Guid UniqueId { get; init; }

        public string Name { get; init; }

        public uint Register { get; init; }

        public string Comment { get; init; }

        public int DataType { get; init; }

        public Guid OwnerDeviceId { get; init; }
        
        internal static SlaveModeVariableStoreModel From(SlaveModeVariableSnapshot snapshot)
            => new()
            {
                UniqueId = snapshot.UniqueId,
                Name = snapshot.Name,
                OwnerDeviceId = snapshot.OwnerDeviceId,
                Comment = snapshot.Comment,
                DataType = (int)snapshot.DataType,
                Register = snapshot.Register
            };
        
        /// <summary>
        /// The constructor order is id, name, register, comment, type and owner. Enum.ToObject
        /// keeps an int that matches no VariableType member rather than throwing.
        /// </summary>
        public SlaveModeVariableSnapshot CreateVariableSnapshot()
            => new(UniqueId, Name, Register, Comment,
                (VariableType) Enum.ToObject(typeof(VariableType), DataType),
                OwnerDeviceId);
    }
}
